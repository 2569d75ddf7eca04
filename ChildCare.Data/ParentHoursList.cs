/*
 * Holds a parent record with an ordered list of ParentHoursItem children, and moves it between
 * memory, XML files and two database tables. Children are linked to their parent by key: AddItem
 * stamps each copy's UpperID with the list's LowerID, and the database select and delete methods
 * match child rows on that same pairing. Writes store the parent row first and then each child,
 * record deletes remove the children first, and reads load the parent row before
 * SqlSelectSubrecords loads its children recursively. The XML path serializes the public
 * properties, and ReadFile routes the result through Set so the items are deep-copied into this
 * instance. Static Tester and TestDatabase methods run these paths end to end.
 */
namespace ChildCare {
  using System;
  using System.Data.SqlClient;
  using System.IO;
  using System.Text;
  using System.Xml.Serialization;
  using System.Collections;
  using System.Collections.Generic;

  using NLog;
  using static IdLibrary;

  /// <summary>
  /// Marked serializable, but the XML output comes from XmlSerializer over the public read/write
  /// properties, so TheListValue carries the items and the indexer is excluded.
  /// </summary>
  [Serializable]
  public class ParentHoursList {
    //////////////////////////////////////////////////////////////////////////
    // Instance Fields
    private string mUpperID;
    /// <summary>
    /// Key of this parent. Every child added through AddItem gets it as its UpperID, and
    /// SqlSelectSubrecords and the delete subquery look children up by it.
    /// </summary>
    private string mLowerID;
    /// <summary>
    /// Item list owned by this object. The indexer, the Find and Get methods and the database
    /// writers read it directly, so it must be non-null; the constructors and SqlRead keep it that
    /// way.
    /// </summary>
    private List<ParentHoursItem> mTheList;
    /// <summary>
    /// Cursor read only by GetCurrentItem. AddItem and RemoveAt never adjust it, so it can point
    /// past the end after removals.
    /// </summary>
    private int mCurIdx;
    private string mHeader;

    //////////////////////////////////////////////////////////////////////////
    // Properties
    public string UpperIDValue { get { return mUpperID; } set { mUpperID = value; } }

    public string LowerIDValue { get { return mLowerID; } set { mLowerID = value; } }

    /// <summary>
    /// The setter keeps the caller's list reference as is, unlike Set, which copies it.
    /// </summary>
    public List<ParentHoursItem> TheListValue { get { return mTheList; } set { mTheList = value; } }

    public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }

    public string HeaderValue { get { return mHeader; } set { mHeader = value; } }

    [XmlIgnore]
    public ParentHoursItem this[int index] {
      // Out-of-range reads give null instead of throwing; for example, index 3 on a two-item list
      // returns null.
      get { return ((index >= 0) && (index < mTheList.Count)) ? mTheList[index] : null; }
      // An out-of-range write is dropped without any signal, so callers cannot tell that nothing
      // was stored.
      set { if ((index >= 0) && (index < mTheList.Count)) mTheList[index] = value; }
    }

    //////////////////////////////////////////////////////////////////////////
    // Constructors
    public ParentHoursList() {
      // XmlSerializer needs this parameterless constructor to create instances in FromXML. Reset
      // gives mTheList an empty list so the list methods work straight away.
      this.Reset();
    }

    public ParentHoursList(string aUpperID, string aLowerID, List<ParentHoursItem> aTheList, int aCurIdx, string aHeader ) {
      this.Set(aUpperID, aLowerID, aTheList, aCurIdx, aHeader );
    }

    public ParentHoursList(ParentHoursList aItem) {
      // Deep copy: this delegates to Set(ParentHoursList), so the new list holds fresh
      // ParentHoursItem copies, and editing them leaves aItem untouched.
      this.Set(aItem);
    }

    public void Reset() {
      mUpperID = "00000000-0000-0000-0000-000000000000";
      mLowerID = "00000000-0000-0000-0000-000000000000";
      mTheList = new List<ParentHoursItem>();
      mCurIdx = -1;
      mHeader = "unused";
    }

    /// <summary>
    /// Copies the list container but not the items, so the same ParentHoursItem objects are shared
    /// with the caller. A null aTheList makes the List constructor throw ArgumentNullException.
    /// </summary>
    public void Set(string aUpperID, string aLowerID, List<ParentHoursItem> aTheList, int aCurIdx, string aHeader ) {
      mUpperID = aUpperID;
      mLowerID = aLowerID;
      mTheList = new List<ParentHoursItem>(aTheList);
      mCurIdx = aCurIdx;
      mHeader = aHeader;
    }

    public void Set(ParentHoursList aFrom) {
      mUpperID = aFrom.mUpperID;
      mLowerID = aFrom.mLowerID;
      // Each item goes through the ParentHoursItem copy constructor, so the two lists share no
      // item objects; ReadFile and the copy constructor rely on this.
      mTheList = aFrom.mTheList.ConvertAll(item => new ParentHoursItem(item));
      mCurIdx = aFrom.mCurIdx;
      mHeader = aFrom.mHeader;
    }

    /// <summary>
    /// Adds a copy rather than the caller's object, so the caller's item keeps its own UpperID.
    /// </summary>
    public void AddItem(ParentHoursItem item) {
      ParentHoursItem cpy = new ParentHoursItem(item);

      // Links the child to this parent. The database select and delete methods find children only
      // through an UpperID equal to the parent's LowerID, so an item carrying any other UpperID
      // would not be loaded or deleted along with this parent.
      cpy.UpperIDValue = mLowerID;
      mTheList.Add(cpy);
    }

    public int GetCount() {
      return mTheList.Count;
    }

    public ParentHoursItem GetItem(int idx) {
      if ((idx < 0) || (idx >= mTheList.Count))
        return null;
      return mTheList[idx];
    }

    /// <summary>
    /// Returns false instead of throwing for an out-of-range index. mCurIdx is left as it was, even
    /// when the removed entry came before it.
    /// </summary>
    public bool RemoveAt(int aIdx) {
      if ((aIdx < 0) || (aIdx >= mTheList.Count))
        return false;
      mTheList.RemoveAt(aIdx);
      return true;
    }

    /// <summary>
    /// Supplies the GetEnumerator pattern that lets foreach walk the items, as Tester does, without
    /// the class implementing IEnumerable. Items come out in list order.
    /// </summary>
    public IEnumerator GetEnumerator() {
      foreach (ParentHoursItem item in this.mTheList)
        yield return item;
    }

    /// <summary>
    /// Linear scan that returns the index of the first item whose UpperID equals aValue by ordinal
    /// string comparison, or -1 if none does. The Find and Get pairs below all follow this
    /// first-match pattern on other fields.
    /// </summary>
    public int FindUpperID(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ii++) {
        ParentHoursItem item = mTheList[ii];
        if (item.UpperIDValue == aValue)
          return ii;
      }
      return -1;
    }

    /// <summary>
    /// Returns the first matching item itself, or null, rather than its index.
    /// </summary>
    public ParentHoursItem GetUpperID(string aValue) {
      foreach (ParentHoursItem item in this.mTheList)
        if (item.UpperIDValue == aValue)
          return item;
      return null;
    }

    public int FindLowerID(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ii++) {
        ParentHoursItem item = mTheList[ii];
        if (item.LowerIDValue == aValue)
          return ii;
      }
      return -1;
    }

    public ParentHoursItem GetLowerID(string aValue) {
      foreach (ParentHoursItem item in this.mTheList)
        if (item.LowerIDValue == aValue)
          return item;
      return null;
    }

    public int FindVendor(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ii++) {
        ParentHoursItem item = mTheList[ii];
        if (item.VendorValue == aValue)
          return ii;
      }
      return -1;
    }

    public ParentHoursItem GetVendor(string aValue) {
      foreach (ParentHoursItem item in this.mTheList)
        if (item.VendorValue == aValue)
          return item;
      return null;
    }

    public int FindClaimID(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ii++) {
        ParentHoursItem item = mTheList[ii];
        if (item.ClaimIDValue == aValue)
          return ii;
      }
      return -1;
    }

    public ParentHoursItem GetClaimID(string aValue) {
      foreach (ParentHoursItem item in this.mTheList)
        if (item.ClaimIDValue == aValue)
          return item;
      return null;
    }

    public int FindWeekEndSaturday(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ii++) {
        ParentHoursItem item = mTheList[ii];
        if (item.WeekEndSaturdayValue == aValue)
          return ii;
      }
      return -1;
    }

    public ParentHoursItem GetWeekEndSaturday(string aValue) {
      foreach (ParentHoursItem item in this.mTheList)
        if (item.WeekEndSaturdayValue == aValue)
          return item;
      return null;
    }

    /// <summary>
    /// Same first-match scan, comparing the integer rate instead of a string.
    /// </summary>
    public int FindRate(int aValue) {
      for (int ii = 0; ii < mTheList.Count; ii++) {
        ParentHoursItem item = mTheList[ii];
        if (item.RateValue == aValue)
          return ii;
      }
      return -1;
    }

    public ParentHoursItem GetRate(int aValue) {
      foreach (ParentHoursItem item in this.mTheList)
        if (item.RateValue == aValue)
          return item;
      return null;
    }

    /// <summary>
    /// Returns null when mCurIdx is -1, as after Reset, or past the end. Tester's list1 is built
    /// with CurIdx 2 and only one item, so this returns null for it.
    /// </summary>
    public ParentHoursItem GetCurrentItem() {
      if ((mCurIdx < 0) || (mCurIdx >= mTheList.Count))
        return null;
      return mTheList[mCurIdx];
    }

    /// <summary>
    /// Null-tolerant wrapper: a null list yields the text "null" instead of a
    /// NullReferenceException.
    /// </summary>
    public static string ToStringP(ParentHoursList aValue) {
      if (aValue == null)
        return "null";
      return aValue.ToString();
    }

    public override string ToString() {
      return "mUpperID=" + mUpperID
             + ", mLowerID=" + mLowerID
             + ", mTheList='" + mTheList.ToString() + "'"
             + ", mCurIdx=" + mCurIdx
             + ", mHeader='" + mHeader + "'";
    }

    /// <summary>
    /// Builds the text first and then logs it at aLevel. LogitL differs only in calling each item's
    /// LogitLToString.
    /// </summary>
    public void Logit(LogLevel aLevel, string aIndent, string aHeader ) {
      logger.Log(aLevel, LogitToString(aLevel, aIndent, aHeader ));
    }

    public void LogitL(LogLevel aLevel, string aIndent, string aHeader ) {
      logger.Log(aLevel, LogitLToString(aLevel, aIndent, aHeader ));
    }

    /// <summary>
    /// Returns an empty string when aLevel is outside the logger's range, so the item loop and
    /// formatting are skipped.
    /// </summary>
    public string LogitToString(LogLevel aLevel, string aIndent, string aHeader ) {
      if (!IdLibrary.WithinLoggerLevel(aLevel))
        return "";

      StringBuilder sb = new StringBuilder();
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " ParentHoursList. CurIdx=" + mCurIdx
        + ", item count=" + mTheList.Count + ":");
      for (int ii = 0; ii < mTheList.Count; ii++) {
        // Each item is indented four spaces more than the list and headed by its position, for
        // example "[0]:", so nested output shows the parent-child structure.
        sb.AppendLine(mTheList[ii].LogitToString(aLevel, aIndent + "    ", "[" + ii + "]:"));
      }
      sb.AppendLine(aIndent + "    mUpperID=" + mUpperID
               + ", mLowerID=" + mLowerID
               + ", mHeader='" + mHeader + "'");
      sb.Append(aIndent + "End of ParentHoursList");
      return sb.ToString();
    }

    public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader ) {
      if (!IdLibrary.WithinLoggerLevel(aLevel))
        return "";

      StringBuilder sb = new StringBuilder();
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " ParentHoursList. CurIdx=" + mCurIdx
        + ", item count=" + mTheList.Count + ":");
      for (int ii = 0; ii < mTheList.Count; ii++) {
        sb.AppendLine(mTheList[ii].LogitLToString(aLevel, aIndent + "    ", "[" + ii + "]:"));
      }
      sb.AppendLine(aIndent + "    mUpperID=" + mUpperID
               + ", mLowerID=" + mLowerID
               + ", mHeader='" + mHeader + "'");
      sb.Append(aIndent + "End of ParentHoursList");
      return sb.ToString();
    }

	  /// <summary>
    /// Writes an XML structure to a string using UTF-8 encoding.
    /// If this code breakpoints, its usually an exception you can't see because the breakpoint
    /// is put on the wrong thread.  Simply continue and you'll get an "Thread is dead"
    /// exception message.
    /// </summary>
    /// <returns>The encoded string</returns>
    public string ToXML() {
      try {
        XmlSerializer serializer = new XmlSerializer(typeof(ParentHoursList));
        using (StringWriter textWriter = new IdLibrary.Utf8StringWriter()) {
          // Serializes only public read/write properties, so the private fields are reached
          // through their Value properties.
          serializer.Serialize(textWriter, this);
          return textWriter.ToString();
        }
      } catch (Exception e) {
        logger.Error("ToXML: Exception '" + e + "'");
        // Wraps the exception rather than swallowing it, so WriteFile's catch still sees the
        // failure.
        throw new Exception("ToXML", e);
      }
    }

    /// <summary>
    /// Converts the XML into a ParentHoursList object
    /// If this code breakpoints, its usually an exception you can't see because the breakpoint
    /// is put on the wrong thread.  Simply continue and you'll get an "Thread is dead"
    /// exception message.
    /// </summary>
    /// <returns>The XML object, or throws exception</returns>
    public ParentHoursList FromXML(string xml) {
      // An instance method that neither reads nor changes this object. The caller gets a new
      // object and must copy it in, as ReadFile does with Set.
      ParentHoursList result = null;

      // Null or empty input returns null without throwing, while malformed XML throws a wrapped
      // exception.
      if ((xml != null) && (xml.Length > 0)) {
        try {
          XmlSerializer serializer = new XmlSerializer(typeof(ParentHoursList));
          result = (ParentHoursList)serializer.Deserialize(new StringReader(xml));
        } catch (Exception e) {
          logger.Error("FromXML: Got exception '" + e + "'");
          throw new Exception("FromXML", e);
        }
      }
      return result;
    }

    /// <summary>
    /// Overwrites any existing file using StreamWriter's default UTF-8 encoding. Any failure,
    /// including a ToXML exception, is logged at Info and reported as false.
    /// </summary>
    public bool WriteFile(string fileName) {
      try {
        using (StreamWriter sw = new StreamWriter(fileName))
          sw.Write(this.ToXML());
      } catch (Exception e) {
        logger.Info("WriteFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reads the whole file and replaces this object's state. An empty file makes FromXML return
    /// null, so Set throws on its first line and the method returns false with this list unchanged.
    /// </summary>
    public bool ReadFile(string fileName) {
      try {
        string xml;
        using (StreamReader sr = new StreamReader(fileName))
          xml = sr.ReadToEnd();
        ParentHoursList item = this.FromXML(xml);
        // Set deep-copies the items of the deserialized object, so this list shares nothing with
        // it.
        this.Set(item);
      } catch (Exception e) {
        logger.Info("ReadFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// A simple tester method to build this object, and test adding items
    /// to the subclasses.
    /// </summary>
    /// <returns>true on success</returns>
    public static bool Tester() {
      // A relative name, so the file lands in the process's current working directory.
      string tstFile = "testParentHours.xml";
      ParentHoursItem item1 = null;
      ParentHoursItem item2 = null;
      ParentHoursItem item3 = null;
      ParentHoursList list1 = null;
      ParentHoursList list2 = null;
      int foundIdx = 0;
      bool bResult = false;

      // Build the list which will be wrtten to the file
      try {
        string tmpString;
        logger.Info("");

        // list1 starts empty with CurIdx 2. Its one item is linked to its LowerID by AddItem.
        list1 = new ParentHoursList("408e6e56-e283-45a0-bc84-ea0ec98be921", "ad58e92c-9f93-421e-b2dd-61f1aed943b2"
            , new List<ParentHoursItem>()
            , 2
            , "bbb");
        tmpString = list1.LowerIDValue;
        item1 = ParentHoursItem.BuildSample(tmpString, 1);
        list1.AddItem(item1);
        logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");
        //
        list2 = new ParentHoursList(list1);
        // Copy constructor created a dup so UpperIdValue no properly conform to list1.
        list2.LowerIDValue = Guid.NewGuid().ToString();
        // After the copy, list2's item still carries list1's LowerID as its UpperID. Giving list2
        // a new LowerID and restamping its items keeps the parent-child link consistent.
        tmpString = list2.LowerIDValue;
        foreach (ParentHoursItem item in list2)
          item.UpperIDValue = tmpString;
        //
        item2 = ParentHoursItem.BuildSample(tmpString, 2);
        // list2 now holds three items, all pointing at its new LowerID.
        list2.AddItem(item2);
        item3 = ParentHoursItem.BuildSample(tmpString, 3);
        list2.AddItem(item3);
        list2.Logit(LogLevel.Info, "", "Tester:3: List2:");
      } catch (Exception e) {
        logger.Error("Tester: Build list section got ex: " + e);
        return false;
      }

      try {
        list2.Logit(LogLevel.Info, "", "Tester:4: created list:");
        // Expects no item to carry the default UpperID that Reset assigns; a match makes the test
        // fail.
        foundIdx = list2.FindUpperID("00000000-0000-0000-0000-000000000000");
        if (foundIdx >= 0) {
          logger.Info("Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false");
          return false;
        }
        // Looks up the first item's own UpperID. Every item shares that value and the scan returns
        // the first match, so this finds index 0; RemoveAt then drops that item, leaving two.
        foundIdx = list2.FindUpperID(list2[0].UpperIDValue);
        if (foundIdx < 0) {
          logger.Info("Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false");
          return false;
        }
        bResult = list2.RemoveAt(foundIdx);
        if (!bResult) {
          logger.Info("Tester:6: list2.RemoveAt(" + foundIdx + ") failed, returning false");
          return false;
        }
        list2.LogitL(LogLevel.Info, "", "Tester: After remove, list2:");
      } catch (Exception e) {
        logger.Error("Tester: Build list section got ex: " + e);
        return false;
      }
      try {
        // Writes the two-item list2 and reads it back into list1, replacing list1's single item. A
        // failure at either step returns false.
        bResult = list2.WriteFile(tstFile);
        if (!bResult) {
          logger.Info("Tester:7: list2 WriteFile(" + tstFile + ") failed, returning false");
          return false;
        }

        bResult = list1.ReadFile(tstFile);
        if (!bResult) {
          logger.Info("Tester:8: ReadFile(" + tstFile + ") failed, returning false");
          return false;
        }
        list1.Logit(LogLevel.Info, "", "Tester:9: Read " + tstFile + ":");
      } catch (Exception e) {
        logger.Error("Tester: Read/Write list section got ex: " + e);
        return false;
      }
      return true;
    }

    /// <summary>
    /// The constructor's IDs are overwritten just below; only CurIdx 1 and Header "aaa" survive
    /// from it.
    /// </summary>
    static public ParentHoursList BuildSample( string aUpperID, int aValue ) {
      ParentHoursList retVal = new ParentHoursList( "cc7609c8-5683-4278-a967-2b874039ab99"
            , "7e7a702a-db70-42f4-9907-c6152469258e"
            , new List<ParentHoursItem>()
            , 1
            , "aaa" );
      ParentHoursItem dummy;

      retVal.UpperIDValue = aUpperID;
      // A fresh LowerID on each call keeps separate samples from sharing children in the item
      // table.
      retVal.LowerIDValue = Guid.NewGuid().ToString();
      // An aValue of 1, 2 or 3 is passed through to every item. Any other value, such as 0 or 7,
      // builds the three items with -1 instead.
      if ((aValue == 1) || (aValue == 2) || (aValue == 3)) {
        dummy = ParentHoursItem.BuildSample( retVal.LowerIDValue, aValue );
        retVal.AddItem( dummy );
        dummy = ParentHoursItem.BuildSample( retVal.LowerIDValue, aValue );
        retVal.AddItem( dummy );
        dummy = ParentHoursItem.BuildSample( retVal.LowerIDValue, aValue );
        retVal.AddItem( dummy );
      }
      else {
        dummy = ParentHoursItem.BuildSample( retVal.LowerIDValue, -1 );
        retVal.AddItem( dummy );
        dummy = ParentHoursItem.BuildSample( retVal.LowerIDValue, -1 );
        retVal.AddItem( dummy );
        dummy = ParentHoursItem.BuildSample( retVal.LowerIDValue, -1 );
        retVal.AddItem( dummy );
      }
      return retVal;
    }

    /// <summary>
    /// Stops at the first item whose update fails, leaving earlier items already changed. The
    /// list's own fields are not touched, so only the item rows differ on the next
    /// UpdateRecordByLowerId.
    /// </summary>
    public bool UpdateSample() {
      logger.Trace("UpdateSample:1:");
      foreach (ParentHoursItem item in this.mTheList) {
        if (!item.UpdateSample())
          return false;
      }
      return true;
    }

    //////////////////////////////////////////////////////////////////////////
    // Database Interface Methods
    private static string SqlQuote(string aValue) {
      // Doubles single quotes so a value stays inside its SQL string literal; for example, O'Hara
      // becomes O''Hara. Null becomes an empty string.
      return (aValue == null) ? "" : aValue.Replace("'", "''");
    }

    /// <summary>
    /// The short overloads fill in the DEFT_ database name and credentials. The connection and
    /// connection-plus-transaction overloads reject null arguments, logging the reason before
    /// returning FAIL.
    /// </summary>
    static public TriResult CreateTable(string aTableName) {
      return CreateTable(aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    static public TriResult CreateTable(string aTableName, SqlConnection aConnection) {
      if (aConnection == null) {
        logger.Error("CreateTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      return CreateTable(aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    static public TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans) {
      if (aConnection == null) {
        logger.Error("CreateTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null) {
        logger.Error("CreateTable: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return CreateTable(aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    static public TriResult CreateTable(string aTableName, string aDbName, string aUserID, string aPassword) {
      return CreateTable(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// Creates the parent table under aTableName, then the child table, which is always named
    /// ParentHoursItem whatever aTableName is. A FAIL from the first step stops before the second.
    /// </summary>
    static public TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword) {
      try {
        string statement = "CREATE TABLE " + aTableName + "("
          + "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), "
          + "LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), "
          + "CurIdx int, Header varchar(255)"
            + ")";
        TriResult result = RunSqlNonQuery(statement, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Trace("CreateTable: RunSql returned " + result);
        if (result == TriResult.FAIL)
          return result;
        result = ParentHoursItem.CreateTable("ParentHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
        if (result == TriResult.FAIL)
          return TriResult.FAIL;
        // Returns the child table's result, so any outcome from it other than FAIL, SUCCESS
        // included, is passed on unchanged.
        return result;
      } catch (Exception e) {
        logger.Error("CreateTable: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    static public TriResult DropTable(string aTableName) {
      return DropTable(aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    static public TriResult DropTable(string aTableName, SqlConnection aConnection) {
      if (aConnection == null) {
        logger.Error("DropTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      return DropTable(aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    static public TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans) {
      if (aConnection == null) {
        logger.Error("DropTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null) {
        logger.Error("DropTable: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return DropTable(aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    static public TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword) {
      return DropTable(aTableName, null, null, aDbName, aUserID, aPassword);
    }
    static public TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword) {
      try {
        // Prefixes the dbo schema, unlike CreateTable, which uses the bare name.
        string statement = "DROP TABLE dbo." + aTableName;
        TriResult result = RunSqlNonQuery(statement, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Trace("DropTable: RunSql returned " + result);
        if (result == TriResult.FAIL)
          return result;
        // The child table is dropped only if the parent drop did not fail, and again always under
        // the name ParentHoursItem.
        result = ParentHoursItem.DropTable("ParentHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
        if (result == TriResult.FAIL)
          return TriResult.FAIL;
        return result;
      } catch (Exception e) {
        logger.Error("DropTable: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// With no connection or transaction given, each statement is handed to RunSqlNonQuery with
    /// null for both.
    /// </summary>
    public TriResult InsertRecord(string aTableName) {
      return this.InsertRecord(aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    public TriResult InsertRecord(string aTableName, SqlConnection aConnection) {
      if (aConnection == null) {
        logger.Error("InsertRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      return this.InsertRecord(aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    public TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans) {
      if (aConnection == null) {
        logger.Error("InsertRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null) {
        logger.Error("InsertRecord: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return this.InsertRecord(aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    public TriResult InsertRecord(string aTableName, string aDbName, string aUserID, string aPassword) {
      return this.InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// Writes the parent row first and then each item into the ParentHoursItem table. It stops at
    /// the first failed item, so rows already written remain unless the caller rolls back the
    /// transaction, as TestDatabase does.
    /// </summary>
    public TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword) {
      try {
        string statement = "INSERT INTO " + aTableName + " ("
            + "UpperID, LowerID, CurIdx, Header"
            + ") Values ("
            + "'" + SqlQuote(mUpperID) + "', '" + SqlQuote(mLowerID) + "', " + mCurIdx + ", '" + SqlQuote(mHeader) + "'"
            + ");";
        TriResult result;

        result = RunSqlNonQuery(statement, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Info("InsertRecord:2: RunSqlNonQuery returned " + result);
        if (result == TriResult.FAIL) {
          logger.Error("InsertRecord: SQL INSERT command failed");
          return TriResult.FAIL;
        }
        foreach (ParentHoursItem item in this.mTheList) {
          result = item.InsertRecord("ParentHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
          if (result == TriResult.FAIL) {
            item.Logit(LogLevel.Error, "", "item.InsertRecord: Failed to insert:");
            return TriResult.FAIL;
          }
        }
        // Returns the last item's result; with no items, this is the result of the parent INSERT.
        return result;
      } catch (Exception e) {
        logger.Error("InsertRecord: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    public TriResult UpdateRecordByLowerId(string aTableName) {
      return this.UpdateRecordByLowerId(aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection) {
      if (aConnection == null) {
        logger.Error("UpdateRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      return this.UpdateRecordByLowerId(aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans) {
      if (aConnection == null) {
        logger.Error("UpdateRecordByLowerId: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null) {
        logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return this.UpdateRecordByLowerId(aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD);
    }

    public TriResult UpdateRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword) {
      return this.UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// Finds the parent row by its LowerID, rewrites all four columns, then updates each item by
    /// its own LowerID in the ParentHoursItem table. Like InsertRecord, it stops at the first
    /// failing item.
    /// </summary>
    public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword) {
      try {
        string statement = "UPDATE " + aTableName + " SET "
            + "UpperID = '" + SqlQuote(mUpperID) + "', LowerID = '" + SqlQuote(mLowerID) + "', CurIdx = " + mCurIdx + ", Header = '" + SqlQuote(mHeader) + "'"
            + " WHERE LowerID ="
            + "'" + SqlQuote(mLowerID) + "'"
            + ";";
        TriResult result;

        result = RunSqlNonQuery(statement, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Info("UpdateRecordByLowerId:2: RunSqlNonQuery returned " + result);
        if (result == TriResult.FAIL) {
          logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
          return TriResult.FAIL;
        }
        foreach (ParentHoursItem item in this.mTheList) {
          result = item.UpdateRecordByLowerId("ParentHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
          if (result == TriResult.FAIL) {
            item.Logit(LogLevel.Error, "", "item.UpdateRecordByLowerId: Failed to insert:");
            return TriResult.FAIL;
          }
        }
        return result;
      } catch (Exception e) {
        logger.Error("UpdateRecordByLowerId: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Every DeleteRecordByLowerId overload builds the same LowerID clause from this object and
    /// hands it to DeleteRecordByWhere, so the current LowerID must match the stored row.
    /// </summary>
    public TriResult DeleteRecordByLowerId(string aTableName) {
      return this.DeleteRecordByWhere(aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, "LowerID = '" + SqlQuote(mLowerID) + "'");
    }

    public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection) {
      if (aConnection == null) {
        logger.Error("DeleteRecordByLowerId: Null connection not allowed");
        return TriResult.FAIL;
      }
      return this.DeleteRecordByWhere(aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, "LowerID = '" + SqlQuote(mLowerID) + "'");
    }

    public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans) {
      if (aConnection == null) {
        logger.Error("DeleteRecordByLowerId: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null) {
        logger.Error("DeleteRecordByLowerId: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return this.DeleteRecordByWhere(aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, "LowerID = '" + SqlQuote(mLowerID) + "'");
    }

    public TriResult DeleteRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword) {
      return this.DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'");
    }

    public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword) {
      return this.DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'");
    }

    public TriResult DeleteRecordByWhere(string aTableName, string aWhereClause) {
      return this.DeleteRecordByWhere(aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, aWhereClause);
    }

    public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, string aWhereClause) {
      if (aConnection == null) {
        logger.Error("DeleteRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      return this.DeleteRecordByWhere(aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, aWhereClause);
    }

    public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aWhereClause) {
      if (aConnection == null) {
        logger.Error("DeleteRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null) {
        logger.Error("DeleteRecord: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return this.DeleteRecordByWhere(aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, aWhereClause);
    }

    public TriResult DeleteRecordByWhere(string aTableName, string aDbName, string aUserID, string aPassword, string aWhereClause) {
      return this.DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
    }

    /// <summary>
    /// aWhereClause is inserted verbatim into both statements and selects parent rows in
    /// aTableName. Children are removed through those rows' LowerIDs.
    /// </summary>
    public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword, string aWhereClause) {
      try {
        TriResult result;
        // The items of the rows that the where clause matches
        result = RunSqlNonQuery("DELETE FROM ParentHoursItem WHERE UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ");", aConnection, aTrans, aDbName, aUserID, aPassword);
        if (result == TriResult.FAIL) {
          logger.Error("DeleteRecordByWhere: Failed to delete the items");
          return TriResult.FAIL;
        }

        // The parent rows are removed with the same clause only after the child delete succeeds.
        string statement = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

        result = RunSqlNonQuery(statement, aConnection, aTrans, aDbName, aUserID, aPassword);
        if (result == TriResult.FAIL) {
          logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
          return TriResult.FAIL;
        }
        logger.Trace("DeleteRecordByWhere: RunSql returned " + result);
        return result;
      } catch (Exception e) {
        logger.Error("DeleteRecordByWhere: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    //////////////////////////////////////////////////////////////////////////
    // Select Methods
    public SqlDataReader SqlOpen(string aTableName, SqlConnection aConnection, string aWhereClause) {
      // Opens a reader over the parent columns in the order SqlRead expects: UpperID, LowerID,
      // CurIdx, Header. The caller owns the returned reader and must close it; null means the
      // query failed.
      SqlDataReader myReader = null;

      try {
        string command = "SELECT "
            + "UpperID, LowerID, CurIdx, Header"
            + " FROM " + aTableName + " WHERE " + aWhereClause + ";";
        logger.Trace("SqlOpen: command=[" + command + "]");
        // The command is given no transaction. SqlClient throws InvalidOperationException for such
        // a command while the connection has a pending local transaction, so TestDatabase commits
        // before every select.
        SqlCommand myCommand = new SqlCommand(command, aConnection);
        myReader = myCommand.ExecuteReader();
        return myReader;
      } catch (Exception e) {
        logger.Error("SqlOpen: Got ex: " + e);
        if ((myReader != null) && (!myReader.IsClosed))
          myReader.Close();
        return null;
      }
    }

    /// <summary>
    /// Advances the reader one row and loads it into this object. At the end of the rows it returns
    /// NOTFOUND without closing the reader; on an exception it closes the reader and returns FAIL.
    /// </summary>
    public TriResult SqlRead(SqlDataReader myReader) {
      bool bRead;

      try {
        bRead = myReader.Read();
        if (!bRead)
          return TriResult.NOTFOUND;
        // UpperID, LowerID, CurIdx, Header
        mUpperID = myReader.GetGuid(0).ToString();
        mLowerID = myReader.GetGuid(1).ToString();
        // Empties the item list here, so a following SqlSelectSubrecords starts with no children
        // instead of appending to old ones.
        mTheList = new List<ParentHoursItem>();
        mCurIdx = myReader.GetInt32(2);
        // A NULL Header column makes GetString throw, which lands in the catch and gives FAIL.
        mHeader = myReader.GetString(3);
        return TriResult.SUCCESS;
      } catch (Exception e) {
        logger.Error("SqlRead: Got ex: " + e);
        if ((myReader != null) && (!myReader.IsClosed))
          myReader.Close();
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Only the first matching row is loaded, because SqlSelectByWhere reads one row and ignores
    /// any others.
    /// </summary>
    public TriResult SqlSelectByLowerId(string aTableName, SqlConnection aConnection) {
      return SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlQuote(mLowerID) + "'" );
    }

    /// <summary>
    /// Loads the first parent row matching aWhereClause, closes the reader, then loads that row's
    /// children. A NOTFOUND from SqlRead is returned as is, which is how
    /// TestDatabaseFinalRecordDelete detects a deleted record.
    /// </summary>
    public TriResult SqlSelectByWhere(string aTableName, SqlConnection aConnection, string aWhereClause) {
      SqlDataReader myReader = null;
      TriResult result = TriResult.SUCCESS;
      try {
        logger.Trace("SqlSelectByWhere:1: aTableName='" + aTableName + "', aWhereClause='" + aWhereClause + "'");
        myReader = SqlOpen(aTableName, aConnection, aWhereClause);
        if (myReader == null)
          return TriResult.FAIL;
        result = SqlRead(myReader);
        logger.Trace("SqlSelectByWhere:2: SqlRead returned " + result);
        // The reader must be closed before SqlSelectSubrecords opens another one on the same
        // connection. SqlClient allows only one open reader per connection unless multiple active
        // result sets are enabled.
        if ((myReader != null) && (!myReader.IsClosed))
          myReader.Close();
        if (result != TriResult.SUCCESS)
          return result;
        return SqlSelectSubrecords(aConnection);
      } catch (Exception e) {
        logger.Error("SqlSelectByWhere: Got ex: " + e);
        if ((myReader != null) && (!myReader.IsClosed))
          myReader.Close();
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Reads the child rows whose UpperID equals this object's LowerID and appends them to
    /// mTheList. The list is not cleared here, so a second call duplicates the children.
    /// </summary>
    public TriResult SqlSelectSubrecords(SqlConnection aConnection) {
      SqlDataReader myReader = null;
      TriResult result = TriResult.SUCCESS;

      try {
        // One item object is reused for every row because SqlRead overwrites its fields; each row
        // is copied before it is stored.
        var item = new ParentHoursItem();
        string whereClause = "UpperID = '" + SqlQuote(mLowerID) + "'";
        logger.Trace("SqlSelectSubrecords:1: whereClause='" + whereClause + "'");
        myReader = item.SqlOpen("ParentHoursItem", aConnection, whereClause);
        if (myReader == null) {
          logger.Info("SqlSelectSubrecords: SqlOpen(ParentHoursItem) failed");
          return TriResult.FAIL;
        }
        while (true) {
          result = item.SqlRead(myReader);
          if (result == TriResult.FAIL) {
            logger.Info("SqlSelectSubrecords: SqlRead() failed");
            if ((myReader != null) && (!myReader.IsClosed))
              myReader.Close();
            return TriResult.FAIL;
          }
          if (result == TriResult.NOTFOUND) {
            // No more items; a record with none is still found
            result = TriResult.SUCCESS;
            break;
          }
          // The copy is needed: adding item itself would leave every entry pointing to the same
          // object, holding the last row.
          mTheList.Add(new ParentHoursItem(item));
          result = TriResult.SUCCESS;
        }
        // Closed before the loop below, because each child's own SqlSelectSubrecords opens another
        // reader on this connection.
        if ((myReader != null) && (!myReader.IsClosed))
          myReader.Close();

        // Recurses one level down so each child loads its own subrecords.
        foreach (ParentHoursItem lclItem in this.mTheList) {
          if (lclItem.SqlSelectSubrecords(aConnection) == TriResult.FAIL)
            return TriResult.FAIL;
        }
        return result;
      } catch (Exception e) {
        logger.Error("SqlSelectSubrecords: Got ex: " + e);
        return TriResult.FAIL;
      }
    }
    //////////////////////////////////////////////////////////////////////////
    // Test methods for Database methods.
    public static string CLASS_NAME = typeof(ParentHoursList).ToString();
    /// <summary>
    /// Static logger named after this class, shared by every instance and static method here.
    /// </summary>
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// A simple database tester which assumes a local MSSQL server and uses 
    /// the given database, user id and password.  Adjust for your test setup.  Runs
    /// create table - insert - select - update - drop table
    /// </summary>
    /// <param name="aDeleteAtEnd">true to delete the table at the end of the test</param>
    /// <param name="aDbName">database name</param>
    /// <param name="aUserID">userID account</param>
    /// <param name="aPassword">database password</param>
    /// <returns>true for success</returns>
    public static bool TestDatabase(bool aDeleteAtEnd, string aDbName, string aUserID, string aPassword) {
      // Runs drop, create, insert, select, update, select, then the optional delete and drop. Each
      // failing stage closes the connection and returns false, and each write stage runs in its
      // own transaction, committed before the next select.
      TriResult result;
      SqlConnection myConnection;
      SqlTransaction myTrans = null;
      var list1 = new ParentHoursList();
      var list2 = new ParentHoursList();
      string whereClause;

      // Create the sample record.
      string upperID = Guid.NewGuid().ToString();
      logger.Info("");
      logger.Info("TestDatabase:1: upperID=" + upperID);
      try {
        // The sample's UpperID is the value the later where clauses search on.
        list1 = BuildSample(upperID, 1);
        list1.Logit(LogLevel.Info, "", "TestDatabase: Sample list:");
      } catch (Exception e) {
        logger.Error("TestDatabase: Build sample list test got ex: " + e);
        return false;
      }

      // Test open db connection
      logger.Info("TestDatabase:2: Testing OpenDb");
      try {
        myConnection = OpenDbConnection(null, aDbName, aUserID, aPassword);
        if (myConnection == null) {
          logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
          return false;
        }
      } catch (Exception e) {
        logger.Error("TestDatabase: Open test got ex: " + e);
        return false;
      }

      // Test initial drop (In case its already there)
      logger.Info("TestDatabase:3: Testing initial DropTable");
      try {
        // Drops any table left from an earlier run. Both branches only log, so a failed drop does
        // not stop the test, and the transaction is committed either way.
        myTrans = myConnection.BeginTransaction();
        result = DropTable("ParentHoursList", myConnection, myTrans);
        if (!IdLibrary.AnyIdError(result))
          logger.Info("TestDatabase: Initial drop of 'ParentHoursList' returned " + result + ", ignore");
        else
          logger.Info("TestDatabase: Initial drop of 'ParentHoursList' returned " + result);
      } catch (Exception e) {
        logger.Error("TestDatabase: DropTable test got ex: " + e);
        if (myTrans != null) {
          myTrans.Rollback();
          myTrans = null;
        }
        myConnection.Close();
        return false;
      }
      myTrans.Commit();
      myTrans = null;

      // Test CreateTable
      logger.Info("TestDatabase:4: Testing CreateTable");
      try {
        myTrans = myConnection.BeginTransaction();
        result = CreateTable("ParentHoursList", myConnection, myTrans);
        // Here AnyIdError counts any error result as failure, unlike the initial drop.
        if (IdLibrary.AnyIdError(result)) {
          logger.Info("TestDatabase: Create of 'ParentHoursList' failed (Cnt=" + result + ")");
          if (myTrans != null) {
            myTrans.Rollback();
            myTrans = null;
          }
          myConnection.Close();
          return false;
        }
        logger.Info("TestDatabase: Create of 'ParentHoursList' success");
      } catch (Exception e) {
        logger.Error("TestDatabase: CreateTable test got ex: " + e);
        if (myTrans != null) {
          myTrans.Rollback();
          myTrans = null;
        }
        myConnection.Close();
        return false;
      }
      myTrans.Commit();
      myTrans = null;

      // Test InsertRecord
      logger.Info("TestDatabase:5: Testing InsertRecord");
      try {
        myTrans = myConnection.BeginTransaction();
        result = list1.InsertRecord("ParentHoursList", myConnection, myTrans);
        if (IdLibrary.AnyIdError(result)) {
          logger.Info("TestDatabase: Insert of " + list1.GetCount() + " recs failed (Rslt=" + result + ")");
          if (myTrans != null) {
            myTrans.Rollback();
            myTrans = null;
          }
          myConnection.Close();
          return false;
        }
        // Committed before the select, because the select command carries no transaction.
        myTrans.Commit();
        myTrans = null;

        // Verify the record made it.
        list2 = new ParentHoursList();
        // Finds the parent by the UpperID given to BuildSample, which also brings back its three
        // items through SqlSelectSubrecords.
        whereClause = "UpperID = '" + upperID + "'";
        result = list2.SqlSelectByWhere("ParentHoursList", myConnection, whereClause);
        if (result != TriResult.SUCCESS) {
          logger.Info("TestDatabase:5.4: Failed to get " + list1.GetCount() + " records from db, rslt=" + result + ".");
          myConnection.Close();
          return false;
        }
        list2.Logit(LogLevel.Info, "", "TestDatabase: After insert");
      } catch (Exception e) {
        logger.Error("TestDatabase: InsertRecord test got ex: " + e);
        if (myTrans != null) {
          myTrans.Rollback();
          myTrans = null;
        }
        myConnection.Close();
        return false;
      }

      // Test UpdateRecordByLowerId
      logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
      try {
        // Changes the items in memory first. The update then writes those changes together with
        // the unchanged parent fields.
        bool bResult = list1.UpdateSample();
        if (!bResult) {
          logger.Info("TestDatabase: Update Sample for 'ParentHoursList' failed ");
          myConnection.Close();
          return false;
        }
        myTrans = myConnection.BeginTransaction();
        result = list1.UpdateRecordByLowerId("ParentHoursList", myConnection, myTrans);
        // Requires exactly SUCCESS, unlike the insert stage, which checked with AnyIdError.
        if (result != TriResult.SUCCESS) {
          logger.Info("TestDatabase: Update of " + list1.GetCount() + " recs failed (Cnt=" + result + ")");
          if (myTrans != null) {
            myTrans.Rollback();
            myTrans = null;
          }
          myConnection.Close();
          return false;
        }
        list1.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");
        myTrans.Commit();
        myTrans = null;

        // Verify the record made it.
        list2 = new ParentHoursList();
        whereClause = "UpperID = '" + upperID + "'";
        result = list2.SqlSelectByWhere("ParentHoursList", myConnection, whereClause);
        if (result != TriResult.SUCCESS) {
          logger.Info("TestDatabase:6.4: Failed to get " + list1.GetCount() + " records from db, readResult=" + result + ".");
          myConnection.Close();
          return false;
        }

        list2.Logit(LogLevel.Info, "", "TestDatabase: After update:");
      } catch (Exception e) {
        logger.Error("TestDatabase: UpdateRecord test got ex: " + e);
        if (myTrans != null) {
          myTrans.Rollback();
          myTrans = null;
        }
        myConnection.Close();
        return false;
      }

      // Cleanup runs only when requested; otherwise the tables and rows remain in the database.
      if (aDeleteAtEnd) {
        // The whereClause argument has no effect, because the method reassigns its own copy before
        // using it.
        if (!TestDatabaseFinalRecordDelete(upperID, myConnection, list1, whereClause)) {
          logger.Info("TestDatabase: TestDatabaseFinalTableDelete() failed");
          myConnection.Close();
          return false;
        }
        if (!TestDatabaseDropTable(myConnection)) {
          logger.Info("TestDatabase: TestDatabaseDropTable(ParentHoursItem) failed");
          myConnection.Close();
          return false;
        }
      }

      // close database connection.
      logger.Info("TestDatabase: tests completed successfully");
      myConnection.Close();
      return true;
    }

    /// <summary>
    /// Deletes the sample by its LowerID in a committed transaction, then expects a select by the
    /// parent's UpperID to return NOTFOUND. Any other result, including SUCCESS, fails the test.
    /// </summary>
    public static bool TestDatabaseFinalRecordDelete(string aUpperID, SqlConnection myConnection, ParentHoursList sampleList, string whereClause) {
      TriResult result;
      var readSample = new ParentHoursList();
      SqlTransaction myTrans = null;

      // Test DeleteRecordByLowerId
      logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByLowerId");
      try {
        myTrans = myConnection.BeginTransaction();
        result = sampleList.DeleteRecordByLowerId("ParentHoursList", myConnection, myTrans);
        if (result != TriResult.SUCCESS) {
          logger.Info("TestDatabaseFinalRecordDelete: Delete of " + sampleList.GetCount() + " recs failed (Cnt=" + result + ")");
          if (myTrans != null) {
            myTrans.Rollback();
            myTrans = null;
          }
          return false;
        }
        myTrans.Commit();
        myTrans = null;
        // Verify the record is gone.
        readSample = new ParentHoursList();
        whereClause = "UpperID = '" + aUpperID + "'";
        result = readSample.SqlSelectByWhere("ParentHoursList", myConnection, whereClause);
        // NOTFOUND is the success case here, showing the delete removed the row.
        if (result != TriResult.NOTFOUND) {
          logger.Info("TestDatabaseFinalRecordDelete:4: Failed to delete " + sampleList.GetCount() + " records from db.");
          return false;
        }
        return true;
      } catch (Exception e) {
        logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByLowerId test got ex: " + e);
        if (myTrans != null) {
          myTrans.Rollback();
          myTrans = null;
        }
        return false;
      }
    }

    /// <summary>
    /// Final drop of both tables. Unlike the initial drop in TestDatabase, it requires SUCCESS and
    /// rolls back otherwise.
    /// </summary>
    public static bool TestDatabaseDropTable(SqlConnection myConnection) {
      TriResult result;
      SqlTransaction myTrans = null;

      // Test final DropTable
      logger.Info("TestDatabaseDrop:1: Testing final DropTable");
      try {
        myTrans = myConnection.BeginTransaction();
        result = DropTable("ParentHoursList", myConnection, myTrans);
        if (result != TriResult.SUCCESS) {
          logger.Info("TestDatabaseDrop: Final drop of 'ParentHoursList' returned " + result + ", returning false");
          if (myTrans != null) {
            myTrans.Rollback();
            myTrans = null;
          }
          return false;
        }
        logger.Info("TestDatabaseDrop: test completed successfully");
        myTrans.Commit();
        myTrans = null;
        return true;
      } catch (Exception e) {
        logger.Error("TestDatabaseDrop: got ex: " + e);
        if (myTrans != null) {
          myTrans.Rollback();
          myTrans = null;
        }
        return false;
      }
    }

  }
}
