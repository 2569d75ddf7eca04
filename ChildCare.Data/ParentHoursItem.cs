/*
 * Holds one row of a parent-hours table as six values (two GUID strings, three text values and an
 * integer rate) and moves it between memory, log text, XML files and a SQL Server table. XML goes
 * through XmlSerializer over the public ...Value properties, while database work builds SQL text,
 * escaping quotes with SqlEscape, and hands it to IdLibrary.RunSqlNonQuery or a SqlDataReader.
 * Create, drop, insert, update and delete each have a family of overloads that check their
 * connection and transaction arguments and funnel into one full overload taking connection,
 * transaction, database name, user id and password. Reads fill the instance's own fields, so a
 * select needs mLowerID or a where clause set first. Tester and TestDatabase drive these paths in
 * order as self-checks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using NLog;

namespace ChildCare
{
  using TriResult = IdLibrary.TriResult;

  /// <summary>
  /// The attribute enables runtime formatter serialization; the XML methods below use
  /// XmlSerializer, which does not depend on it.
  /// </summary>
  [Serializable]
  public class ParentHoursItem
  {
    /// <summary>
    /// Holds the full type name, ChildCare.ParentHoursItem, as returned by Type.ToString.
    /// </summary>
    public static String CLASS_NAME = (typeof(ParentHoursItem)).ToString();
    /// <summary>
    /// One NLog logger shared by all instances and by the static table and test methods.
    /// </summary>
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// XmlSerializer does not write private fields, so XML round-trips go through the public
    /// ...Value properties below, and their names become the element names.
    /// </summary>
    private String mUpperID;
    private String mLowerID;
    private String mVendor;
    private String mClaimID;
    /// <summary>
    /// Kept as text rather than a date; the table column is varchar(255) and nothing here parses
    /// it.
    /// </summary>
    private String mWeekEndSaturday;
    /// <summary>
    /// Reset uses -1 as the rate of an empty record; SQL inserts and updates write it unquoted as
    /// an integer.
    /// </summary>
    private Int32 mRate;

    //////////////////////// Begin Fields ///////////////////////////

    public String UpperIDValue
    {
      get { return mUpperID; }
      set { mUpperID = value; }
    }
    public String LowerIDValue
    {
      get { return mLowerID; }
      set { mLowerID = value; }
    }
    public String VendorValue
    {
      get { return mVendor; }
      set { mVendor = value; }
    }
    public String ClaimIDValue
    {
      get { return mClaimID; }
      set { mClaimID = value; }
    }
    public String WeekEndSaturdayValue
    {
      get { return mWeekEndSaturday; }
      set { mWeekEndSaturday = value; }
    }
    public Int32 RateValue
    {
      get { return mRate; }
      set { mRate = value; }
    }
    //////////////////////// End Fields ///////////////////////////

    public ParentHoursItem()
    {
      // NOTE: must have a default constructor for XML serialization
      Reset();
    }

    /// <summary>
    /// Assigns all six values directly through Set with no validation, so nulls stay null.
    /// </summary>
    public ParentHoursItem(String aUpperID, String aLowerID, String aVendor, String aClaimID, String aWeekEndSaturday, Int32 aRate)
    {
      Set(aUpperID, aLowerID, aVendor, aClaimID, aWeekEndSaturday, aRate);
    }

    /// <summary>
    /// Copy constructor: copies the six fields of aItem, so later property changes on the copy
    /// leave aItem as it was; a null aItem throws NullReferenceException inside Set.
    /// </summary>
    public ParentHoursItem(ParentHoursItem aItem)
    {
      Set(aItem);
    }

    /// <summary>
    /// Returns the record to its empty state: all-zero GUID strings, the text "unused" and rate -1.
    /// BuildSample returns the same values for an unknown sample number.
    /// </summary>
    public void Reset()
    {
      mUpperID = "00000000-0000-0000-0000-000000000000";
      mLowerID = "00000000-0000-0000-0000-000000000000";
      mVendor = "unused";
      mClaimID = "unused";
      mWeekEndSaturday = "unused";
      mRate = -1;
    }

    public void Set(String aUpperID, String aLowerID, String aVendor, String aClaimID, String aWeekEndSaturday, Int32 aRate)
    {
      mUpperID = aUpperID;
      mLowerID = aLowerID;
      mVendor = aVendor;
      mClaimID = aClaimID;
      mWeekEndSaturday = aWeekEndSaturday;
      mRate = aRate;
    }

    /// <summary>
    /// Copies another instance field by field; ReadFile uses it to load a deserialized record into
    /// this object. A null aFrom throws on the first assignment, before any field changes.
    /// </summary>
    public void Set(ParentHoursItem aFrom)
    {
      mUpperID = aFrom.mUpperID;
      mLowerID = aFrom.mLowerID;
      mVendor = aFrom.mVendor;
      mClaimID = aFrom.mClaimID;
      mWeekEndSaturday = aFrom.mWeekEndSaturday;
      mRate = aFrom.mRate;
    }

    /// <summary>
    /// Null-safe form of ToString for log messages: a null reference yields the text "null".
    /// </summary>
    public static String ToStringP(ParentHoursItem aValue)
    {
      if (aValue == null)
        return "null";
      else
        return aValue.ToString();
    }
    
    /// <summary>
    /// Single-line dump of all six fields; the text values are wrapped in single quotes, the IDs
    /// and the rate are not.
    /// </summary>
    override public String ToString() 
    { 
      return
          "mUpperID=" + mUpperID
          + ", mLowerID=" + mLowerID
          + ", mVendor='" + mVendor + "'"
          + ", mClaimID='" + mClaimID + "'"
          + ", mWeekEndSaturday='" + mWeekEndSaturday + "'"
          + ", mRate=" + mRate
          ;
    }

    /// <summary>
    /// Logs the multi-line form from LogitToString at the given level.
    /// </summary>
    public void Logit(LogLevel aLevel, String aIndent, String aHeader)
    {
      logger.Log(aLevel, LogitToString(aLevel, aIndent, aHeader));
    }

    /// <summary>
    /// Like Logit, but uses the shorter LogitLToString form, which shows only mUpperID.
    /// </summary>
    public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
    {
      logger.Log(aLevel, LogitLToString(aLevel, aIndent, aHeader));
    }

    /// <summary>
    /// Returns an empty string when IdLibrary.WithinLoggerLevel rejects aLevel, which skips the
    /// formatting. Otherwise it builds five lines: the indented header, a ParentHoursItem title,
    /// two field lines indented eight more spaces, and a closing line with no trailing newline.
    /// With aIndent set to two spaces, each field line starts with ten spaces.
    /// </summary>
    public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
    {
      if (!IdLibrary.WithinLoggerLevel(aLevel))
        return "";

      StringBuilder buf = new StringBuilder();
      buf.AppendLine(aIndent + aHeader);
      buf.AppendLine(aIndent + "    ParentHoursItem:");
      buf.AppendLine(aIndent + "        mUpperID=" + mUpperID + ", mLowerID=" + mLowerID + ", mVendor='" + mVendor + "'");
      buf.AppendLine(aIndent + "        mClaimID='" + mClaimID + "', mWeekEndSaturday='" + mWeekEndSaturday + "', mRate=" + mRate);
      buf.Append(aIndent + "    End of ParentHoursItem");
      return buf.ToString();
    }
    
    /// <summary>
    /// Same level gate and framing as LogitToString, but with a single field line for mUpperID,
    /// giving four lines in all.
    /// </summary>
    public String LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
    {
      if (!IdLibrary.WithinLoggerLevel(aLevel))
        return "";

      StringBuilder buf = new StringBuilder();
      buf.AppendLine(aIndent + aHeader);
      buf.AppendLine(aIndent + "    ParentHoursItem:");
      buf.AppendLine(aIndent + "        mUpperID=" + mUpperID);
      buf.Append(aIndent + "    End of ParentHoursItem");
      return buf.ToString();
    }
    
    /// <summary>
    /// Serializes this instance through its public properties into a string built by
    /// IdLibrary.Utf8StringWriter. Any failure is logged and rethrown wrapped in an Exception with
    /// the message "ToXML", so callers such as WriteFile must catch it.
    /// </summary>
    public String ToXML()
    {
      try {
        XmlSerializer ser = new XmlSerializer(typeof(ParentHoursItem));
        using (StringWriter sw = new IdLibrary.Utf8StringWriter()) {
	        ser.Serialize(sw, this);
          return (sw.ToString());
        }
      } catch (Exception e) {
        logger.Error("ToXML: Exception '" + e + "'");
        throw new Exception("ToXML", e);
      }
    }

    /// <summary>
    /// Parses xml into a new instance and returns it without changing this one, so callers copy the
    /// result themselves, as ReadFile does with Set. A null or empty string returns null without
    /// parsing. Malformed XML is logged and rethrown wrapped in an Exception with the message
    /// "FromXML".
    /// </summary>
    public ParentHoursItem FromXML(String xml)
    {
      ParentHoursItem ret = null;
      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer oSerializer = new XmlSerializer(typeof(ParentHoursItem));
          XmlReaderSettings settings = new XmlReaderSettings();
          // DTDs are rejected, and with no resolver no external entities or schemas are fetched
          // while reading.
          settings.DtdProcessing = DtdProcessing.Prohibit;
          settings.XmlResolver = null;
          using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings)) {
            ret = (ParentHoursItem)oSerializer.Deserialize(reader);
          }
        } catch (Exception e) {
          logger.Error("FromXML: Got exception '" + e + "'");
          throw new Exception("FromXML", e);
        }
      }
      return ret;
    }

    /// <summary>
    /// Writes the ToXML output to fileName, replacing any existing file. Every exception, including
    /// the wrapped one from ToXML, is logged at Info and turned into a false result.
    /// </summary>
    public Boolean WriteFile(String fileName)
    {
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
    /// Reads the whole file, deserializes it and copies the result into this instance. An empty
    /// file makes FromXML return null, so Set throws and the method returns false; fields change
    /// only when parsing succeeded.
    /// </summary>
    public Boolean ReadFile(String fileName)
    {
      try {
        String xml;
        using (StreamReader sr = new StreamReader(fileName))
          xml = sr.ReadToEnd();
        ParentHoursItem newRecord = FromXML(xml);
        this.Set(newRecord);
      } catch (Exception e) {
        logger.Info("ReadFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }
    
    /// <summary>
    /// Self-check of construction, logging and an XML file round-trip, writing testParentHours.xml
    /// in the working directory. Returns false at the first stage that throws or fails, and true
    /// when all stages pass.
    /// </summary>
    public static Boolean Tester()
    {
      String fileName = "testParentHours.xml";
      logger.Info("");
      logger.Info("Tester:1:");
      String myGuid = Guid.NewGuid().ToString();

      ParentHoursItem fi1;
      ParentHoursItem fi2;
      ParentHoursItem fi3;
      try{
        fi1 = new ParentHoursItem();
        fi2 = BuildSample(myGuid, 1);
        // fi3 copies fi2 and then changes its UpperID, so the two log dumps below show different
        // upper IDs while fi2 keeps its own.
        fi3 = new ParentHoursItem(fi2);
        fi3.UpperIDValue = "8e36fe13-a1ab-49f0-9974-621911a8a906";
      } catch (Exception ex) {
        logger.Error("Tester: Constructor test got ex: " + ex);
        return false;
      }

      try{
        logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");

        logger.Info("");
        fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:");
        fi3.LogitL(LogLevel.Info, "   ", "Tester: LogitL with indent:");
      } catch (Exception ex) {
        logger.Error("Tester: Logit test got ex: " + ex);
        return false;
      }

      try {
        logger.Info("");
        Boolean ret = fi2.WriteFile(fileName);
        if (!ret) {
          logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
          return false;
        }

        // fi1 starts from Reset values; after ReadFile it should hold fi2's fields, which the
        // Logit below shows.
        ret = fi1.ReadFile(fileName);
        if (!ret) {
          logger.Info("Tester: Read " + fileName + " failed, returning false");
          return false;
        }
        fi1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":");
      } catch (Exception ex) {
        logger.Error("Tester: Read/Write test got ex: " + ex);
        return false;
      }

      logger.Info("Tester: tests completed successfully");

      return true;
    }
    
    /// <summary>
    /// Builds sample 1, 2 or 3 with vendor, claim and week-ending text of "aaa", "bbb" or "ccc" and
    /// a rate equal to the sample number. The object initializer runs after the constructor, so the
    /// GUIDs passed to the constructor are replaced: UpperID by aUpperValue and LowerID by a fresh
    /// Guid. For example, BuildSample(g, 2) gives UpperID g, a new LowerID, the text "bbb" and rate
    /// 2. Any other number returns a record with Reset's values.
    /// </summary>
    public static ParentHoursItem BuildSample(String aUpperValue, Int32 aValue)
    {
      logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");
      String myGuid = Guid.NewGuid().ToString();
      if (aValue == 1)
        return new ParentHoursItem("70a0a7cc-d5f9-4342-8b38-cc7051ad9b0a", "d048fc83-9c57-44e3-ac09-0a84911074fd", "aaa", "aaa", "aaa", 1)
        {
          UpperIDValue = aUpperValue
          , LowerIDValue = myGuid
        };
      
      else if (aValue == 2)
        return new ParentHoursItem("568e66da-b848-44bc-9d65-450c1e855d00", "4044d24f-b650-4710-871b-590029a509b4", "bbb", "bbb", "bbb", 2)
        {
          UpperIDValue = aUpperValue
          , LowerIDValue = myGuid
        };
      
      else if (aValue == 3)
        return new ParentHoursItem("f892067a-dd6f-4631-81d0-2a25247b0aa7", "7349ae03-6491-493b-a559-99479ab82dc0", "ccc", "ccc", "ccc", 3)
        {
          UpperIDValue = aUpperValue
          , LowerIDValue = myGuid
        };
      return new ParentHoursItem("00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", "unused", "unused", "unused", -1);
    }

    /// <summary>
    /// Changes only the vendor, to "bbb", and always returns true; TestDatabase calls it before
    /// UpdateRecordByLowerId.
    /// </summary>
    public Boolean UpdateSample()
    {
      logger.Info("UpdateSample:1: mVendor = bbb");
      mVendor = "bbb";
      return true;
    }

    /// <summary>
    /// Prepares a value for a single-quoted SQL literal by doubling each single quote, so a'b
    /// becomes a''b. Null becomes an empty string, which is then written as ''.
    /// </summary>
    private static String SqlEscape(String aValue)
    {
      if (aValue == null)
        return "";
      return aValue.Replace("'", "''");
    }

    /// <summary>
    /// Uses the library's default database, user id and password, and passes no connection or
    /// transaction.
    /// </summary>
    public static TriResult CreateTable(String aTableName)
    {
      return CreateTable(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
    }
    /// <summary>
    /// Requires a connection and reuses it without a transaction; a null connection fails early
    /// with FAIL.
    /// </summary>
    public static TriResult CreateTable(String aTableName, SqlConnection aConnection)
    {
      if (aConnection == null)
      {
        logger.Error("CreateTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      return CreateTable(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }
    /// <summary>
    /// Requires both a connection and a transaction, so the statement runs inside the caller's
    /// transaction, and the caller commits or rolls back.
    /// </summary>
    public static TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
    {
      if (aConnection == null)
      {
        logger.Error("CreateTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null)
      {
        logger.Error("CreateTable: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return CreateTable(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }

    /// <summary>
    /// Takes an explicit database and credentials, and passes no connection or transaction to
    /// IdLibrary.RunSqlNonQuery.
    /// </summary>
    public static TriResult CreateTable(String aTableName, String aDbName, String aUserID, String aPassword)
    {
      return CreateTable(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// All CreateTable overloads end here. The table name is concatenated into the statement as
    /// given. Both ID columns default to NEWID() in the database, the text columns are varchar(255)
    /// and Rate is int. The RunSqlNonQuery result is returned as it is, and any exception becomes
    /// FAIL.
    /// </summary>
    public static TriResult CreateTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
    {
      try
      {
        String sqlCommand = "CREATE TABLE " + aTableName + "("
            + "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), Vendor varchar(255), ClaimID varchar(255), WeekEndSaturday varchar(255), Rate int"
            + ")";

        TriResult retRs = IdLibrary.RunSqlNonQuery(sqlCommand, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Trace("CreateTable: RunSql returned " + retRs);
        if (retRs == TriResult.FAIL)
          return retRs;

        return retRs;
      } catch (Exception e) {
        logger.Error("CreateTable: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Uses the default database and credentials, and passes no connection or transaction.
    /// </summary>
    public static TriResult DropTable(String aTableName)
    {
      return DropTable(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
    }
    /// <summary>
    /// Requires a connection and reuses it without a transaction; a null connection fails early
    /// with FAIL.
    /// </summary>
    public static TriResult DropTable(String aTableName, SqlConnection aConnection)
    {
      if (aConnection == null)
      {
        logger.Error("DropTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      return DropTable(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }
    /// <summary>
    /// Requires both a connection and a transaction, so the drop belongs to the caller's
    /// transaction.
    /// </summary>
    public static TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
    {
      if (aConnection == null)
      {
        logger.Error("DropTable: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null)
      {
        logger.Error("DropTable: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return DropTable(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }

    /// <summary>
    /// Takes an explicit database and credentials, with no connection or transaction.
    /// </summary>
    public static TriResult DropTable(String aTableName, String aDbName, String aUserID, String aPassword)
    {
      return DropTable(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// All DropTable overloads end here. Unlike CreateTable, the table name is qualified with the
    /// dbo schema. The result is whatever RunSqlNonQuery returns, or FAIL on an exception.
    /// </summary>
    public static TriResult DropTable(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
    {
      try
      {
        String sqlCommand = "DROP TABLE dbo." + aTableName;

        TriResult retRs = IdLibrary.RunSqlNonQuery(sqlCommand, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Trace("DropTable: RunSql returned " + retRs);
        if (retRs == TriResult.FAIL)
          return retRs;

        return retRs;
      } catch (Exception e) {
        logger.Error("DropTable: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Uses the default database and credentials, and passes no connection or transaction.
    /// </summary>
    public TriResult InsertRecord(String aTableName)
    {
      return InsertRecord(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
    }
    /// <summary>
    /// Requires a connection and reuses it without a transaction; a null connection fails early
    /// with FAIL.
    /// </summary>
    public TriResult InsertRecord(String aTableName, SqlConnection aConnection)
    {
      if (aConnection == null)
      {
        logger.Error("InsertRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      return InsertRecord(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }
    /// <summary>
    /// Requires both a connection and a transaction, so the insert commits or rolls back with the
    /// caller's work.
    /// </summary>
    public TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
    {
      if (aConnection == null)
      {
        logger.Error("InsertRecord: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null)
      {
        logger.Error("InsertRecord: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return InsertRecord(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }

    public TriResult InsertRecord(String aTableName, String aDbName, String aUserID, String aPassword)
    {
      return InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// All InsertRecord overloads end here. Each text field is escaped and single-quoted and the
    /// rate is appended as a bare integer, so with sample 1 the statement ends with 'aaa', 'aaa',
    /// 'aaa', 1);. Both IDs are always listed and sent as quoted text that SQL Server converts to
    /// UNIQUEIDENTIFIER, so the NEWID() defaults are not used.
    /// </summary>
    public TriResult InsertRecord(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
    {
      try
      {
        String sqlCommand = "INSERT INTO " + aTableName + " ("
            + "UpperID, LowerID, Vendor, ClaimID, WeekEndSaturday, Rate"
            + ") Values ("
            + "'" + SqlEscape(mUpperID) + "', '" + SqlEscape(mLowerID) + "', '" + SqlEscape(mVendor) + "', '" + SqlEscape(mClaimID) + "', '" + SqlEscape(mWeekEndSaturday) + "', " + mRate
            + ");";

        TriResult retRs = IdLibrary.RunSqlNonQuery(sqlCommand, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Info("InsertRecord:2: RunSqlNonQuery returned " + retRs);
        if (retRs == TriResult.FAIL)
        {
          logger.Error("InsertRecord: SQL INSERT command failed");
          return TriResult.FAIL;
        }

        return retRs;
      } catch (Exception e) {
        logger.Error("InsertRecord: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Uses the default database and credentials, and passes no connection or transaction.
    /// </summary>
    public TriResult UpdateRecordByLowerId(String aTableName)
    {
      return UpdateRecordByLowerId(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
    }
    /// <summary>
    /// Requires a connection and reuses it without a transaction; a null connection fails early
    /// with FAIL.
    /// </summary>
    public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection)
    {
      if (aConnection == null)
      {
        logger.Error("UpdateRecordByLowerId: Null connection not allowed");
        return TriResult.FAIL;
      }
      return UpdateRecordByLowerId(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }
    /// <summary>
    /// Requires both a connection and a transaction, so the update belongs to the caller's
    /// transaction.
    /// </summary>
    public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
    {
      if (aConnection == null)
      {
        logger.Error("UpdateRecordByLowerId: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null)
      {
        logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return UpdateRecordByLowerId(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>");
    }

    public TriResult UpdateRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
    {
      return UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword);
    }

    /// <summary>
    /// All UpdateRecordByLowerId overloads end here. Every column is overwritten from this
    /// instance, and the WHERE matches the current mLowerID, so LowerID is set to the value it
    /// already has and the key stays the same. Every row with that LowerID is updated, and the
    /// result depends only on what RunSqlNonQuery returns.
    /// </summary>
    public TriResult UpdateRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
    {
      try
      {
        String sqlCommand = "UPDATE " + aTableName + " SET "
            + "UpperID = '" + SqlEscape(mUpperID) + "', LowerID = '" + SqlEscape(mLowerID) + "', Vendor = '" + SqlEscape(mVendor)
                            + "', ClaimID = '" + SqlEscape(mClaimID) + "', WeekEndSaturday = '" + SqlEscape(mWeekEndSaturday) + "', Rate = " + mRate
            + " WHERE LowerID ="
            + "'" + SqlEscape(mLowerID) + "'"
            + ";";

        TriResult retRs = IdLibrary.RunSqlNonQuery(sqlCommand, aConnection, aTrans, aDbName, aUserID, aPassword);
        logger.Trace("UpdateRecordByLowerId: RunSqlNonQuery returned " + retRs);
        if (retRs == TriResult.FAIL)
        {
          logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
          return TriResult.FAIL;
        }

        return retRs;
      }
      catch (Exception e)
      {
        logger.Error("UpdateRecordByLowerId: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Uses the default database and credentials; aWhereClause is passed through unchanged.
    /// </summary>
    public TriResult DeleteRecordByWhere(String aTableName, String aWhereClause)
    {
      return DeleteRecordByWhere(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD, aWhereClause);
    }
    /// <summary>
    /// Requires a connection and reuses it without a transaction; a null connection fails early
    /// with FAIL.
    /// </summary>
    public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
    {
      if (aConnection == null)
      {
        logger.Error("DeleteRecordByWhere: Null connection not allowed");
        return TriResult.FAIL;
      }
      return DeleteRecordByWhere(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>", aWhereClause);
    }
    /// <summary>
    /// Requires both a connection and a transaction, so the delete belongs to the caller's
    /// transaction.
    /// </summary>
    public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aWhereClause)
    {
      if (aConnection == null)
      {
        logger.Error("DeleteRecordByWhere: Null connection not allowed");
        return TriResult.FAIL;
      }
      if (aTrans == null)
      {
        logger.Error("DeleteRecordByWhere: Null transaction not allowed");
        return TriResult.FAIL;
      }
      return DeleteRecordByWhere(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "<password>", aWhereClause);
    }

    public TriResult DeleteRecordByWhere(String aTableName, String aDbName, String aUserID, String aPassword, String aWhereClause)
    {
      return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
    }

    /// <summary>
    /// All DeleteRecordByWhere overloads end here. aWhereClause is placed after WHERE as raw SQL,
    /// so the caller supplies any quoting and escaping, as DeleteRecordByLowerId does with
    /// SqlEscape.
    /// </summary>
    public TriResult DeleteRecordByWhere(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword, String aWhereClause)
    {
      try
      {
        String sqlCommand = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

        TriResult retRs = IdLibrary.RunSqlNonQuery(sqlCommand, aConnection, aTrans, aDbName, aUserID, aPassword);
        if (retRs == TriResult.FAIL)
        {
          logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
          return TriResult.FAIL;
        }
        logger.Trace("DeleteRecordByWhere: RunSql returned " + retRs);

        return retRs;
      } catch (Exception e) {
        logger.Error("DeleteRecordByWhere: Got ex: " + e);
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Each DeleteRecordByLowerId overload builds a where clause that matches the escaped mLowerID
    /// and calls the DeleteRecordByWhere overload with the same connection and transaction
    /// arguments, so the same null checks apply.
    /// </summary>
    public TriResult DeleteRecordByLowerId(String aTableName)
    {
      return DeleteRecordByWhere(aTableName, "LowerID = '" + SqlEscape(mLowerID) + "'");
    }
    public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection)
    {
      return DeleteRecordByWhere(aTableName, aConnection, "LowerID = '" + SqlEscape(mLowerID) + "'");
    }
    public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans)
    {
      return DeleteRecordByWhere(aTableName, aConnection, aTrans, "LowerID = '" + SqlEscape(mLowerID) + "'");
    }

    public TriResult DeleteRecordByLowerId(String aTableName, String aDbName, String aUserID, String aPassword)
    {
      return DeleteRecordByWhere(aTableName, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
    }

    public TriResult DeleteRecordByLowerId(String aTableName, SqlConnection aConnection, SqlTransaction aTrans, String aDbName, String aUserID, String aPassword)
    {
      return DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
    }


    /// <summary>
    /// Runs a SELECT of the six columns in table order and returns the open reader, which the
    /// caller owns and must close; SqlRead depends on this column order. The command gets no
    /// transaction, and ADO.NET refuses such a command on a connection with a pending local
    /// transaction, so the callers here select only after committing. On an exception it logs and
    /// returns null.
    /// </summary>
    public SqlDataReader SqlOpen(String aTableName, SqlConnection aConnection, String aWhereClause)
    {
      SqlDataReader myReader = null;
      try{
        String sqlCommand = "SELECT "
            + "UpperID, LowerID, Vendor, ClaimID, WeekEndSaturday, Rate"
            + " FROM " + aTableName + " WHERE " + aWhereClause + ";";
        logger.Info("SqlOpen: command=[" + sqlCommand + "]");

        SqlCommand cmd = new SqlCommand(sqlCommand, aConnection);
        myReader = cmd.ExecuteReader();
        return myReader;
      } catch (Exception e) {
        logger.Error("SqlOpen: Got ex: " + e);
				if (myReader != null && !myReader.IsClosed)
					myReader.Close();
        return null;
      }
    }

    /// <summary>
    /// Advances the reader by one row and loads it into this instance by ordinal: GUID columns 0
    /// and 1 become strings, columns 2 to 4 are text and column 5 is the rate. When no row remains
    /// it returns NOTFOUND with no fields changed and leaves the reader open. A NULL in any column
    /// makes the typed getter throw, which closes the reader and returns FAIL, possibly after some
    /// fields were already set.
    /// </summary>
    public TriResult SqlRead(SqlDataReader myReader)
    {
      try
      {
        Boolean hasRow = myReader.Read();
        if (!hasRow)
          return TriResult.NOTFOUND;

        // Guid.ToString gives the lowercase hyphenated form, so IDs read back may differ in letter
        // case from the text that was inserted.
        mUpperID = myReader.GetGuid(0).ToString();
        mLowerID = myReader.GetGuid(1).ToString();
        mVendor = myReader.GetString(2);
        mClaimID = myReader.GetString(3);
        mWeekEndSaturday = myReader.GetString(4);
        mRate = myReader.GetInt32(5);

        return TriResult.SUCCESS;
      }
      catch (Exception e)
      {
        logger.Error("SqlRead: Got ex: " + e);
        if (myReader != null && !myReader.IsClosed)
          myReader.Close();
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Selects the row whose LowerID equals this instance's escaped mLowerID and loads it into this
    /// instance.
    /// </summary>
    public TriResult SqlSelectByLowerId(String aTableName, SqlConnection aConnection)
    {
      return SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlEscape(mLowerID) + "'");
    }

    /// <summary>
    /// Loads only the first matching row and ignores any others. The reader is closed before
    /// SqlSelectSubrecords runs, since a connection without multiple active result sets allows only
    /// one open reader at a time. Returns FAIL when SqlOpen fails, SqlRead's NOTFOUND or FAIL when
    /// no row loads, and otherwise SqlSelectSubrecords' result.
    /// </summary>
    public TriResult SqlSelectByWhere(String aTableName, SqlConnection aConnection, String aWhereClause)
    {
      SqlDataReader myReader = null;
      try
      {
        myReader = SqlOpen(aTableName, aConnection, aWhereClause);
        if (myReader == null)
          return TriResult.FAIL;

        TriResult ret = SqlRead(myReader);
        if (myReader != null && !myReader.IsClosed)
          myReader.Close();
        if (ret != TriResult.SUCCESS)
          return ret;

        return SqlSelectSubrecords(aConnection);
      }
      catch (Exception e)
      {
        logger.Error("SqlSelectByWhere: Got ex: " + e);
        if (myReader != null && !myReader.IsClosed)
          myReader.Close();
        return TriResult.FAIL;
      }
    }

    /// <summary>
    /// Returns SUCCESS without running any query, so a row found by SqlSelectByWhere ends as
    /// SUCCESS.
    /// </summary>
    public TriResult SqlSelectSubrecords(SqlConnection aConnection)
    {
      try
      {
        return TriResult.SUCCESS;
      }
      catch (Exception e)
      {
        logger.Error("SqlSelectSubrecords: Got ex: " + e);
        return TriResult.FAIL;
      }
    }
    

    /// <summary>
    /// End-to-end check on the table ParentHoursItem in aDbName. The steps are drop, create, verify
    /// the row is absent, insert, read back, update and read back, then, when aDeleteAtEnd is set,
    /// delete the row and drop the table. One connection serves every step, and each write runs in
    /// its own transaction that is committed before the next read. Once the connection is open,
    /// each failure logs, rolls back any open transaction, closes the connection and returns false.
    /// </summary>
    public static Boolean TestDatabase(Boolean aDeleteAtEnd, String aDbName, String aUserID, String aPassword)
    {
      logger.Info("");
      logger.Info("TestDatabase:1:");
      String myGuid = Guid.NewGuid().ToString();

      ParentHoursItem fi1;
      try{
        fi1 = BuildSample(myGuid, 1);
        fi1.Logit(LogLevel.Info, "", "TestDatabase: Sample record:");
      } catch (Exception ex) {
        logger.Error("TestDatabase: Build sample record test got ex: " + ex);
        return false;
      }


      logger.Info("TestDatabase:2: Testing OpenDb");
      SqlConnection myConnection = null;
      try
      {
        myConnection = IdLibrary.OpenDbConnection(null, aDbName, aUserID, aPassword);
        if (myConnection == null)
        {
          logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
          return false;
        }
      }
      catch (Exception e)
      {
        logger.Error("TestDatabase: Open test got ex: " + e);
        return false;
      }


      logger.Info("TestDatabase:3: Testing initial DropTable");
      SqlTransaction trans = null;
      try
      {
        trans = myConnection.BeginTransaction();
        // The table may not exist yet, so an error from this first drop is logged and ignored, and
        // the transaction is still committed.
        TriResult code = DropTable("ParentHoursItem", myConnection, trans);
        if (IdLibrary.AnyIdError(code))
        {
          logger.Info("TestDatabase: Initial drop of 'ParentHoursItem' returned " + code + ", ignore");
        }
        else
        {
          logger.Info("TestDatabase: Initial drop of 'ParentHoursItem' returned " + code);
        }
        trans.Commit();
        trans = null;
      } catch (Exception e) {
        logger.Error("TestDatabase: DropTable test got ex: " + e);
        if (trans != null)
        {
          trans.Rollback();
          trans = null;
        }
        myConnection.Close();
        return false;
      }


      logger.Info("TestDatabase:4: Testing CreateTable");
      try
      {
        trans = myConnection.BeginTransaction();
        TriResult code = CreateTable("ParentHoursItem", myConnection, trans);
        logger.Info("TestDatabase: CreateTable test returned " + code);
        // IdLibrary.AnyIdError decides which TriResult values count as failure; on failure the
        // transaction is rolled back and the test stops.
        if (IdLibrary.AnyIdError(code))
        {
          logger.Info("TestDatabase: Create of 'ParentHoursItem' failed (Cnt=" + code + ")");
          trans.Rollback();
          trans = null;
          myConnection.Close();
          return false;
        }
        logger.Info("TestDatabase: Create of 'ParentHoursItem' success");
        trans.Commit();
        trans = null;
      }
      catch (Exception e)
      {
        logger.Error("TestDatabase: CreateTable test got ex: " + e);
        if (trans != null)
        {
          trans.Rollback();
          trans = null;
        }
        myConnection.Close();
        return false;
      }


      logger.Info("TestDatabase:5: Testing InsertRecord");
      try
      {
        // A fresh record carrying only fi1's LowerID must come back NOTFOUND; SUCCESS, meaning a
        // leftover row, and FAIL both stop the test before the insert.
        ParentHoursItem fi2 = new ParentHoursItem();
        fi2.mLowerID = fi1.mLowerID;
        TriResult ans = fi2.SqlSelectByLowerId("ParentHoursItem", myConnection);
        logger.Info("TestDatabase:5.1: SqlSelectByLowerId returned " + ans);
        if (ans != TriResult.NOTFOUND)
        {
          logger.Info("TestDatabase:5.2: Already a " + fi1.mLowerID + " record in db. Insert will fail");
          myConnection.Close();
          return false;
        }

        trans = myConnection.BeginTransaction();
        TriResult code = fi1.InsertRecord("ParentHoursItem", myConnection, trans);
        if (IdLibrary.AnyIdError(code))
        {
          logger.Info("TestDatabase: Insert record 1 for 'ParentHoursItem' failed (Cnt=" + code + ")");
          trans.Rollback();
          trans = null;
          myConnection.Close();
          return false;
        }
        trans.Commit();
        trans = null;

        // Reloads into a new object so the logged values come from the database and not from fi1.
        fi2 = new ParentHoursItem();
        fi2.mLowerID = fi1.mLowerID;
        ans = fi2.SqlSelectByLowerId("ParentHoursItem", myConnection);
        if (ans != TriResult.SUCCESS)
        {
          logger.Info("TestDatabase:5.4: Failed to get " + fi1.mLowerID + " record from db.");
          myConnection.Close();
          return false;
        }
        fi2.Logit(LogLevel.Info, "", "TestDatabase: After insert:");
      }
      catch (Exception e)
      {
        logger.Error("TestDatabase: InsertRecord test got ex: " + e);
        if (trans != null)
        {
          trans.Rollback();
          trans = null;
        }
        myConnection.Close();
        return false;
      }



      logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
      try
      {
        // Built from the unchanged LowerID; the update below keeps the same key, so this clause
        // still finds the row.
        String whereClause = "LowerID = '" + fi1.mLowerID + "'";
        // Changes fi1's vendor in memory only; the database row changes through
        // UpdateRecordByLowerId below.
        Boolean ret = fi1.UpdateSample();
        if (!ret)
        {
          logger.Info("TestDatabase: Update Sample for 'ParentHoursItem' failed ");
          myConnection.Close();
          return false;
        }
        fi1.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");

        trans = myConnection.BeginTransaction();
        // Requires exactly SUCCESS, which is stricter than the AnyIdError checks used for create
        // and insert.
        TriResult code = fi1.UpdateRecordByLowerId("ParentHoursItem", myConnection, trans);
        if (code != TriResult.SUCCESS)
        {
          logger.Info("TestDatabase: Update record 1 for 'ParentHoursItem' failed (Cnt=" + code + ")");
          trans.Rollback();
          myConnection.Close();
          return false;
        }
        trans.Commit();
        trans = null;

        ParentHoursItem fi2 = new ParentHoursItem();
        fi2.mLowerID = fi1.mLowerID;
        TriResult ans = fi2.SqlSelectByWhere("ParentHoursItem", myConnection, whereClause);
        if (ans != TriResult.SUCCESS)
        {
          logger.Info("TestDatabase:6.4: Failed to get " + fi1.mLowerID + " record from db.");
          myConnection.Close();
          return false;
        }
        fi2.Logit(LogLevel.Info, "", "TestDatabase: After update:");
      }
      catch (Exception e)
      {
        logger.Error("TestDatabase: UpdateRecord test got ex: " + e);
        if (trans != null)
        {
          trans.Rollback();
          trans = null;
        }
        myConnection.Close();
        return false;
      }

      // Without aDeleteAtEnd, the table and the row stay in the database after a successful run.
      if (aDeleteAtEnd)
      {
        String whereClause = "LowerID = '" + fi1.mLowerID + "'";
        if (!TestDatabaseFinalRecordDelete(myConnection, fi1, whereClause))
        {
          logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
          myConnection.Close();
          return false;
        }

        if (!TestDatabaseDropTable(myConnection))
        {
          logger.Info("TestDatabase: TestDatabaseDropTable() failed");
          myConnection.Close();
          return false;
        }
      }
      logger.Info("TestDatabase: tests completed successfully");

      myConnection.Close();
      return true;
    }

    //////////////////////////

    public static Boolean TestDatabaseFinalRecordDelete(SqlConnection myConnection, ParentHoursItem fi1, String whereClause)
    {
      // Deletes fi1's row through whereClause in its own transaction, then checks with a fresh
      // select that the row is gone. Passing requires SUCCESS from the delete and NOTFOUND from
      // the select. It leaves myConnection open for TestDatabase to close.
      TriResult rc;
      ParentHoursItem fi2;
      SqlTransaction trans = null;

      logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
      try
      {
        trans = myConnection.BeginTransaction();
        rc = fi1.DeleteRecordByWhere("ParentHoursItem", myConnection, trans, whereClause);
        if (rc != TriResult.SUCCESS) 
        {
          logger.Info("TestDatabaseFinalTableDelete: Delete record for 'ParentHoursItem' failed (Cnt=" + rc + ")");
          if (trans != null) {
            trans.Rollback();
            trans = null;
          }
          return false;
        }
        trans.Commit();
        trans = null;

        fi2 = new ParentHoursItem();
        fi2.mLowerID = fi1.mLowerID;
        rc = fi2.SqlSelectByWhere("ParentHoursItem", myConnection, whereClause);
        if (rc != TriResult.NOTFOUND)
        {
          // A row that is still found is logged at Error level through fi2, which now holds the
          // row that was read.
          fi2.Logit(LogLevel.Error, "", "TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
          return false;
        }
        return true;
      }
      catch (Exception e)
      {
        logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + e);
        if (trans != null) {
          trans.Rollback();
          trans = null;
        }
        return false;
      }
    }

    /// <summary>
    /// Runs the final drop in its own transaction. Unlike the initial drop in TestDatabase, any
    /// result other than SUCCESS counts as failure and rolls the transaction back.
    /// </summary>
    public static Boolean TestDatabaseDropTable(SqlConnection myConnection)
    {
      TriResult rc;
      SqlTransaction trans = null;

      logger.Info("TestDatabaseDropTable:1: Testing final DropTable");
      try
      {
        trans = myConnection.BeginTransaction();
        rc = DropTable("ParentHoursItem", myConnection, trans);
        if (rc != TriResult.SUCCESS)
        {
          logger.Info("TestDatabaseDropTable: Final drop of 'ParentHoursItem' returned " + rc + ", returning false");
          if (trans != null) {
            trans.Rollback();
            trans = null;
          }
          return false;
        }

        logger.Info("TestDatabaseDropTable: test completed successfully");
        trans.Commit();
        trans = null;
        return true;
      }
      catch (Exception e)
      {
        logger.Error("TestDatabaseDropTable: got ex: " + e);
        if (trans != null) {
          trans.Rollback();
          trans = null;
        }
        return false;
      }
    }


  } // End of public class ParentHoursItem 
} // End of namespace ChildCare
