/*
 * Keeps an in-memory list of AuthorizedHoursItem records under one parent record, which is
 * identified by two GUID strings, and moves that parent and its items between memory, XML files
 * and two SQL Server tables. Parent rows go into a table the caller names, while items always go
 * into a table named AuthorizedHoursItem. The two are linked by setting each item's UpperID to the
 * list's LowerID, and AddItem, the delete subquery and SqlSelectSubrecords all depend on that
 * link. The create, drop, insert, update and delete operations each have a chain of overloads that
 * fill in the default database name, user and password, or a null connection and transaction,
 * before reaching one full overload that builds the SQL text and calls IdLibrary.RunSqlNonQuery.
 * Reading goes SqlOpen, SqlRead, then SqlSelectSubrecords, and each reader is closed before the
 * next one opens on the same connection. Tester and TestDatabase exercise the XML file round trip
 * and the full create, insert, update, delete and drop cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using System.Data.SqlClient;
using NLog;

//----------------------
//  The list class
//----------------------

namespace ChildCare
{
    using TriResult = IdLibrary.TriResult;

    /// <summary>
    /// The class is marked serializable. The XmlSerializer used by ToXML and FromXML round-trips
    /// the five public read/write properties below, and it builds new objects through the
    /// parameterless constructor that calls Reset.
    /// </summary>
    [Serializable]
    public class AuthorizedHoursList
    {
        /// <summary>
        /// Holds the full type name including the namespace, which is
        /// ChildCare.AuthorizedHoursList.
        /// </summary>
        public static string CLASS_NAME = typeof(AuthorizedHoursList).ToString();
        /// <summary>
        /// One NLog logger is shared by all instances and by the static test methods. Logit, LogitL
        /// and every error path write through it.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These defaults are passed by every overload that takes no database name, user or
        /// password. They come from IdLibrary and are handed to RunSqlNonQuery unchanged.
        /// </summary>
        private const string DB_NAME = IdLibrary.DEFT_DBNAME;
        private const string DB_USER_ID = IdLibrary.DEFT_USERID;
        private static readonly string DB_PASSWORD = IdLibrary.DEFT_USERPASSWORD;

        /// <summary>
        /// GUID string of the parent record. It is stored in the UpperID column, and the read-backs
        /// in TestDatabase find the row through it.
        /// </summary>
        private string mUpperID;
        /// <summary>
        /// GUID string for this record. It is the row key for update and delete, and every item
        /// added through AddItem takes it as its UpperIDValue, which is how the item rows are found
        /// again.
        /// </summary>
        private string mLowerID;
        /// <summary>
        /// The items of this record. They never become a column of the parent table; they are
        /// stored as rows of the AuthorizedHoursItem table instead.
        /// </summary>
        private List<AuthorizedHoursItem> mTheList;
        /// <summary>
        /// Index of the current item for GetCurrentItem. Reset sets it to -1, meaning no item, and
        /// nothing in this class keeps it within the list's bounds when items are added or removed.
        /// </summary>
        private int mCurIdx;
        /// <summary>
        /// Free text stored in a varchar(255) column, so longer values do not fit the table that
        /// CreateTable makes.
        /// </summary>
        private string mHeader;

        public string UpperIDValue
        {
            set { mUpperID = value; }
            get { return mUpperID; }
        }
        public string LowerIDValue
        {
            set { mLowerID = value; }
            get { return mLowerID; }
        }
        public List<AuthorizedHoursItem> TheListValue
        {
            // Unlike Set, this setter keeps the caller's list object itself, so later changes to
            // that list show up here. It also leaves each item's UpperIDValue as it is, unlike
            // AddItem.
            set { mTheList = value; }
            get { return mTheList; }
        }
        public int CurIdxValue
        {
            // There is no range check here; GetCurrentItem copes with any value by returning null
            // when the index is out of range.
            set { mCurIdx = value; }
            get { return mCurIdx; }
        }
        public string HeaderValue
        {
            set { mHeader = value; }
            get { return mHeader; }
        }

        /// <summary> Indexor puts and gets AuthorizedHoursItem at the given index. </summary>
        [XmlIgnore]
        public AuthorizedHoursItem this[int index]
        {
            get
            {
                // Necesary because DataGridView tries to get the row after the last row.
                if ((index < 0) || (index >= mTheList.Count)) return null;

                // Returns the stored reference, so editing the returned item edits the item held
                // in the list.
                return (mTheList[index]);
            }
            set
            {
                // Necesary because DataGridView tries to get the row after the last row.
                if ((index < 0) || (index >= mTheList.Count)) return;

                // Replaces the item in place without copying it or changing its UpperIDValue,
                // unlike AddItem. An out-of-range index is dropped without notice, so this setter
                // cannot append.
                this.mTheList[index] = value;
            }
        }

        //----------------------------
        //  Constructor
        //----------------------------

        public AuthorizedHoursList()
        {
            // Starts from the nil GUIDs, an empty list and CurIdx -1. XmlSerializer also goes
            // through this constructor when FromXML builds an object.
            this.Reset();
        }

        //------------------------------------------
        //  Constructor with property values
        //------------------------------------------
        public AuthorizedHoursList(string aUpperID,
                         string aLowerID,
                         List<AuthorizedHoursItem> aTheList,
                         int aCurIdx,
                         string aHeader
        )
        {
            // Goes through Set, so the list object is new but its item objects are shared with the
            // caller. A null aTheList throws ArgumentNullException from the List constructor.
            this.Set(aUpperID,
                     aLowerID,
                     aTheList,
                     aCurIdx,
                     aHeader
            );
        }

        //--------------------------------------
        //  Copy constructor
        //--------------------------------------

        public AuthorizedHoursList(AuthorizedHoursList aItem)
        {
            // Delegates to Set(AuthorizedHoursList). A null aItem throws NullReferenceException as
            // soon as its fields are read.
            this.Set(aItem);
        }

        //-------------------------------------------
        //  Reset all fields to their default values
        //-------------------------------------------

        public void Reset()
        {
            // Both IDs start as the nil GUID string. Tester looks up this exact value as a search
            // that must fail.
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mTheList = new List<AuthorizedHoursItem>();
            // A value of -1 keeps GetCurrentItem returning null until a caller sets a real index.
            mCurIdx = -1;
            mHeader = "unused";
        }

        //-------------------------------------------------
        //  Set all fields to caller's values
        //-------------------------------------------------

        public void Set(string aUpperID,
                        string aLowerID,
                        List<AuthorizedHoursItem> aTheList,
                        int aCurIdx,
                        string aHeader
        )
        {
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            // Each property has its own copy of the list
            mTheList = new List<AuthorizedHoursItem>(aTheList);
            mCurIdx = aCurIdx;
            mHeader = aHeader;
        }

        //-------------------------------------------------
        //  Set all fields to copy of passed object's
        //-------------------------------------------------

        public void Set(AuthorizedHoursList aFrom)
        {
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            // Each property has its own copy of the list
            mTheList = aFrom.mTheList.ConvertAll(item => new AuthorizedHoursItem(item));
            mCurIdx = aFrom.mCurIdx;
            mHeader = aFrom.mHeader;
        }

        /// <summary>
        /// Adds a copy rather than the caller's object, and points the copy's UpperIDValue at this
        /// list's LowerID so the parent link holds. For example, with mLowerID 'L', an item built
        /// with UpperID 'X' is stored with 'L' while the caller's item keeps 'X'. Set LowerIDValue
        /// before adding items, because items already in the list are not updated when it changes.
        /// </summary>
        public void AddItem (AuthorizedHoursItem item)
        {
            // Make sure the new item has the right parent ID, the one for our list
            AuthorizedHoursItem newItem = new AuthorizedHoursItem(item);
            newItem.UpperIDValue = mLowerID;
            mTheList.Add (newItem);
        }

        public int GetCount()
        {
            return (mTheList.Count);
        }

        /// <summary>
        /// Follows the same bounds rule as the indexer getter: a negative or past-the-end index
        /// gives null instead of throwing.
        /// </summary>
        public AuthorizedHoursItem GetItem (int idx)
        {
            if ((idx < 0) || (idx >= mTheList.Count)) return null;

            return (mTheList[idx]);
        }

        //------------------------------------
        //  RemoveAt an item from the list.
        //------------------------------------

        public Boolean RemoveAt(int aIdx)
        {
            // An out-of-range index returns false and leaves the list untouched. On success the
            // later items shift down one place, but mCurIdx is not adjusted, so it may then point
            // at a different item or past the end.
            if ((aIdx < 0) || (aIdx >= mTheList.Count)) return false;

            mTheList.RemoveAt(aIdx);
            return true;
        }

        //--------------------------------------
        //  Implement enumerator GetEnumerator
        //--------------------------------------

        public IEnumerator GetEnumerator()
        {
            // Lets foreach walk the items. As with any List enumeration, adding or removing items
            // during the loop makes the next step throw InvalidOperationException. Items are
            // yielded untyped, so a foreach with an AuthorizedHoursItem variable casts each one.
            foreach (AuthorizedHoursItem curObj in mTheList)
            {
                yield return curObj;
            }
        }

        //------------------------------------------------
        //  FindUpperID. Return index of passed item
        //------------------------------------------------

        public int FindUpperID (string aValue)
        {
            // Scans in order and returns the first index whose UpperIDValue equals aValue, or -1.
            // String == is ordinal and case-sensitive, so 'ABC' does not match 'abc'. Because
            // AddItem gives every item the list's LowerID, all items usually share one value, and
            // a match returns 0.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.UpperIDValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetUpperID. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetUpperID(string aValue)
        {
            // Same scan as FindUpperID, but it returns the matching item reference itself, or null
            // when nothing matches or the list is empty.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.UpperIDValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindLowerID. Return index of passed item
        //------------------------------------------------

        public int FindLowerID (string aValue)
        {
            // Returns the first index whose LowerIDValue equals aValue exactly, or -1, which is
            // also the result for an empty list.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.LowerIDValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetLowerID. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetLowerID(string aValue)
        {
            // Returns the live item, not a copy, so changes made through it stay in the list.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.LowerIDValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindRequestID. Return index of passed item
        //------------------------------------------------

        public int FindRequestID (string aValue)
        {
            // Compares RequestIDValue with ordinal string equality and returns the lowest matching
            // index, or -1.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.RequestIDValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetRequestID. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetRequestID(string aValue)
        {
            // Returns null when no item's RequestIDValue matches, including when the list is
            // empty.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.RequestIDValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindMondayHours. Return index of passed item
        //------------------------------------------------

        public int FindMondayHours (int aValue)
        {
            // Compares integers. The first match wins, so if items 0 and 2 both hold 8, the result
            // is 0. No match gives -1.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.MondayHoursValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetMondayHours. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetMondayHours(int aValue)
        {
            // Returns the first item with an equal MondayHoursValue, or null.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.MondayHoursValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindTuesdayHours. Return index of passed item
        //------------------------------------------------

        public int FindTuesdayHours (int aValue)
        {
            // Same scan over TuesdayHoursValue; the lowest matching index or -1.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.TuesdayHoursValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetTuesdayHours. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetTuesdayHours(int aValue)
        {
            // Returns the first item whose TuesdayHoursValue equals aValue, or null.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.TuesdayHoursValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindWednesdayHours. Return index of passed item
        //------------------------------------------------

        public int FindWednesdayHours (int aValue)
        {
            // Same scan over WednesdayHoursValue; the lowest matching index or -1.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.WednesdayHoursValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetWednesdayHours. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetWednesdayHours(int aValue)
        {
            // Returns the first item with an equal WednesdayHoursValue, or null.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.WednesdayHoursValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindThursdayHours. Return index of passed item
        //------------------------------------------------

        public int FindThursdayHours (int aValue)
        {
            // Same scan over ThursdayHoursValue; the lowest matching index or -1.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.ThursdayHoursValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetThursdayHours. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetThursdayHours(int aValue)
        {
            // Returns the first item with an equal ThursdayHoursValue, or null.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.ThursdayHoursValue == aValue) return item;
            }
            return null;
        }

        //------------------------------------------------
        //  FindFridayHours. Return index of passed item
        //------------------------------------------------

        public int FindFridayHours (int aValue)
        {
            // Same scan over FridayHoursValue; the lowest matching index or -1.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                AuthorizedHoursItem item = mTheList[idx];

                if (item.FridayHoursValue == aValue)  return idx;
            }
            return -1;
        }

        //--------------------------------------------
        //  GetFridayHours. Return item with matching ID
        //  or null if none was found
        //--------------------------------------------

        public AuthorizedHoursItem GetFridayHours(int aValue)
        {
            // Returns the first item with an equal FridayHoursValue, or null.
            foreach (AuthorizedHoursItem item in mTheList)
            {
                if (item.FridayHoursValue == aValue) return item;
            }
            return null;
        }

        public AuthorizedHoursItem GetCurrentItem()
        {
            // Returns null for the default -1, and for any index left past the end after a
            // RemoveAt or after the list is replaced.
            if ((mCurIdx < 0) || (mCurIdx >= mTheList.Count)) return null;
            return (mTheList[mCurIdx]);
        }

        /// ToString that deals with passed nulls
        public static string ToStringP (AuthorizedHoursList aValue)
        {
            // Lets callers log a list that may be null without checking for null themselves.
            if (aValue == null ) return "null";
            return (aValue.ToString());
        }

        //-------------------------------------
        //  ToString. non-XML format
        //---------------------------

        public override string ToString()
        {
            // List<T> does not override ToString, so the mTheList part prints the list's type name
            // rather than its items. LogitToString is the method that writes out each item.
            return (
                        "mUpperID="
                      + mUpperID
                      + ", "
                      + "mLowerID="
                      + mLowerID
                      + ", "
                      + "mTheList='"
                      + mTheList.ToString()
                      + "', "
                      + "mCurIdx="
                      + mCurIdx
                      + ", "
                      + "mHeader='"
                      + mHeader
                      + "'"
                    );
        }

        /// Output the data to our standard places
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            // The text is built first. When the level is not enabled, LogitToString returns an
            // empty string, and that empty string is still passed to logger.Log.
            logger.Log(aLevel, LogitToString(aLevel, aIndent, aHeader));
        }

        /// Output the data to our standard places, long version
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            logger.Log(aLevel, LogitLToString(aLevel, aIndent, aHeader));
        }
        /// Build a string from all the data
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Skips all string building when IdLibrary reports that the level is outside the
            // logging range.
            if (!IdLibrary.WithinLoggerLevel(aLevel)) return ("");

            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            // For example, aIndent '' and aHeader 'Tester:3: List2:' with CurIdx 2 and three items
            // give the line 'Tester:3: List2: AuthorizedHoursList. CurIdx=2, item count=3:'.
            sb.AppendLine(aIndent + aHeader + " AuthorizedHoursList. "
                          + "CurIdx=" + mCurIdx
                          + ", item count=" + mTheList.Count
                          + ":");
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                // Each item formats itself four spaces further in, labelled with its index such as
                // '[0]:', so nested levels stack their indents.
                sb.AppendLine(mTheList[idx].LogitToString(aLevel, aIndent + "    ", "[" + idx + "]:"));
            }
            sb.AppendLine(aIndent + "    " + "mUpperID=" + mUpperID + ", mLowerID=" + mLowerID + ", mHeader='" + mHeader + "'");
            sb.Append(aIndent + "End of AuthorizedHoursList");

            return (sb.ToString());
        }

        /// Build a string from all the data, long version
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel)) return ("");

            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " AuthorizedHoursList. "
                          + "CurIdx=" + mCurIdx
                          + ", item count=" + mTheList.Count
                          + ":");
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                // Same layout as LogitToString; the only difference is that each item writes its
                // long form.
                sb.AppendLine(mTheList[idx].LogitLToString(aLevel, aIndent + "    ", "[" + idx + "]:"));
            }
            sb.AppendLine(aIndent + "    " + "mUpperID=" + mUpperID + ", mLowerID=" + mLowerID + ", mHeader='" + mHeader + "'");
            sb.Append(aIndent + "End of AuthorizedHoursList");

            return (sb.ToString());
        }

        //---------------
        //  to XML file
        //---------------
        public string ToXML()
        {
            try
            {
                // Creates a new XmlSerializer on each call. It writes the public read/write
                // properties, including TheListValue with every item in it.
                XmlSerializer xs = new XmlSerializer(typeof(AuthorizedHoursList));

                // UTF-8 and UTF-16 are the recommended encodings. The default encoding for serialization is UTF-8.
                //  https://docs.microsoft.com/en-us/dotnet/framework/data/xml/specifying-encoding-when-using-the-xmlserializer
                using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
                {
                    // Serializes into the writer's buffer, and the string is taken before the
                    // using block disposes the writer.
                    xs.Serialize(textWriter, this);
                    return (textWriter.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The exception is logged and also kept as the inner exception, so callers such as
                // WriteFile still see the failure and can read its cause.
                throw new Exception("ToXML", ex);
            }
        }

        //----------------------
        //  from xml to object
        //----------------------
        public AuthorizedHoursList FromXML(string xml)
        {
            // This instance is never changed here. The result is a separate object, which ReadFile
            // then copies in through Set.
            AuthorizedHoursList theObject = null;

            // Null or empty input returns null instead of throwing, so callers must check the
            // result.
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(AuthorizedHoursList));

                    theObject = (AuthorizedHoursList)xs.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    // Malformed XML is logged and rethrown wrapped, unlike empty input, which
                    // simply returns null.
                    throw new Exception("FromXML", ex);
                }
            }
            return theObject;
        }

        /// Write the list as a file, return success
        public bool WriteFile(string fileName)
        {
            try
            {
                // A StreamWriter given only a path creates or overwrites the file. ToXML runs
                // inside this try, so a serialization failure is caught below just like an I/O
                // failure.
                using (StreamWriter sw = new StreamWriter(fileName))
                    sw.Write(this.ToXML());
            }
            catch (Exception ex)
            {
                // The failure is logged at Info level and reported only through the false return
                // value.
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// Read the list from a file, return success
        public bool ReadFile(string fileName)
        {
            try
            {
                String xmlString;
                using (StreamReader sr = new StreamReader(fileName))
                    xmlString = sr.ReadToEnd();

                // An empty file gives null here. The Set call below then throws
                // NullReferenceException, and the catch turns that into false.
                AuthorizedHoursList tempObj = this.FromXML(xmlString);

                // Replaces every field of this object, items included, with deep copies. If
                // anything fails before this line, the object keeps its old contents.
                this.Set(tempObj);
            }

            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        //-----------------
        //  Tester
        //-----------------
        /// Tester() of this class
        public static bool Tester()
        {
            // This is a relative path, so the file goes into the process's current working
            // directory and is overwritten on each run.
            string fileName = "testAuthorizedHours.xml";
            AuthorizedHoursList list1;
            AuthorizedHoursList list2;

            try
            {
                logger.Info("");      // Make log easier to read

                // list1 starts with no items, CurIdx 2 and header 'bbb'.
                list1 = new AuthorizedHoursList("79f2f34e-1f95-4d5b-a6cf-9e8edcdf3b97",
                                        "dfe5f0a1-7e92-49e1-9c24-0670261e2026",
                                        new List<AuthorizedHoursItem>(),
                                        2,
                                        "bbb");

                // The sample item's parent is list1's LowerID, which matches the value AddItem
                // would assign anyway.
                string list1UpperID = list1.LowerIDValue;
                AuthorizedHoursItem item1 = AuthorizedHoursItem.BuildSample(list1UpperID, 1);
                list1.AddItem (item1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // The copy is deep, and list2 then gets a new LowerID. The copied item still
                // carries list1's LowerID, so the loop below points it at list2.
                list2 = new AuthorizedHoursList(list1);
                list2.LowerIDValue = Guid.NewGuid().ToString();
                string list2UpperID = list2.LowerIDValue;
                foreach (AuthorizedHoursItem curObj in list2)
                {
                    curObj.UpperIDValue = list2UpperID;
                }
                // After these two adds, list2 holds three items, and every one has UpperIDValue
                // equal to list2's LowerID.
                AuthorizedHoursItem list2Item2 = AuthorizedHoursItem.BuildSample(list2UpperID, 2);
                list2.AddItem (list2Item2);
                AuthorizedHoursItem list2Item3 = AuthorizedHoursItem.BuildSample(list2UpperID, 3);
                list2.AddItem (list2Item3);

                list2.Logit(LogLevel.Info, "", "Tester:3: List2:");

            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:");

                // Test find with failure
                int found = list2.FindUpperID("00000000-0000-0000-0000-000000000000");
                // The nil GUID must not be found, because every item in list2 has the newly
                // generated LowerID as its parent.
                if (found >= 0)
                {
                    logger.Info("Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false");
                    return false;
                }

                // Test find with success
                found = list2.FindUpperID(list2[0].UpperIDValue);
                // Looking up the first item's own parent ID must succeed. All three items share
                // that ID, so found is 0, and removing it leaves two items.
                if (found < 0)
                {
                    logger.Info("Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false");
                    return false;
                }
                Boolean removed = list2.RemoveAt (found);
                if (!removed)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + found + ") failed, returning false");
                    return false;
                }

                list2.LogitL(LogLevel.Info, "", "Tester: After remove, list2:");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            // Test write of object
            try
            {
                // Writes list2 with its two remaining items, then reads the file back into list1.
                // That replaces list1's IDs, CurIdx, header and single item.
                Boolean rslt = list2.WriteFile (fileName);
                if (!rslt)
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                // Now read it back
                rslt = list1.ReadFile (fileName);
                if (!rslt)
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }

                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + fileName + ":");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return (true);
        }

        /// Build a sub list to be contained within the passed list
        public static AuthorizedHoursList BuildSample(string aUpperID, int aValue)
        {
            // Both literal IDs are replaced just below, so from these arguments only CurIdx 1 and
            // the header 'aaa' remain.
            AuthorizedHoursList list = new AuthorizedHoursList(
                                                "20d67d94-be68-421b-9781-565cf9622a5f",
                                                "e05a10f8-5b33-463a-82fd-dbf65d7d123c",
                                                new List<AuthorizedHoursItem>(),
                                                1,
                                                "aaa");

            list.UpperIDValue = aUpperID;
            // Each call gets a fresh LowerID, so repeated samples never share the key that update
            // and delete match on.
            list.LowerIDValue = Guid.NewGuid().ToString();

            // aValue 1, 2 or 3 is passed through to the item builder, while any other value, such
            // as 0 or 7, builds the items with -1. Either way three items are added, each parented
            // to the new LowerID.
            if ((aValue == 1) || (aValue == 2) || (aValue == 3))
            {
                AuthorizedHoursItem ht;
                ht = AuthorizedHoursItem.BuildSample(list.LowerIDValue, aValue);
                list.AddItem (ht);
                ht = AuthorizedHoursItem.BuildSample(list.LowerIDValue, aValue);
                list.AddItem (ht);
                ht = AuthorizedHoursItem.BuildSample(list.LowerIDValue, aValue);
                list.AddItem (ht);
            }
            else
            {
                AuthorizedHoursItem ht;
                ht = AuthorizedHoursItem.BuildSample(list.LowerIDValue, -1);
                list.AddItem (ht);
                ht = AuthorizedHoursItem.BuildSample(list.LowerIDValue, -1);
                list.AddItem (ht);
                ht = AuthorizedHoursItem.BuildSample(list.LowerIDValue, -1);
                list.AddItem (ht);
            }
            return (list);
        }

        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");

            // Immediately update all subtables
            foreach (AuthorizedHoursItem item in mTheList)
            {
                // Stops at the first item whose UpdateSample fails and returns false; items before
                // it stay changed. Only memory changes here, and UpdateRecordByLowerId is needed
                // to store the changes.
                if (!item.UpdateSample()) return false;
            }

            return (true);
        }

        //------------------------------------------------------
        //  Table functions
        //------------------------------------------------------

        /// Doubles single quotes so a value can sit inside a quoted SQL literal
        private static string SqlQuote(string aValue)
        {
            // Null passes through as null. Otherwise every apostrophe is doubled, so a'b becomes
            // a''b and stays inside one quoted SQL string.
            if (aValue == null) return null;
            return aValue.Replace("'", "''");
        }

        //-----------------------------------------------------
        // Handles connecting to database
        /// <summary> CreateTable() using default database. Will open and close DB connection. </summary>
        /// <param name="aTableName">Name for the created table.</param>
        public static TriResult CreateTable(string aTableName)
        {
            // A null connection and transaction are passed along with the default database name
            // and credentials, leaving connection handling to IdLibrary.RunSqlNonQuery.
            return (CreateTable(aTableName,
                                null,
                                null,       // No transaction passed in
                                DB_NAME,
                                DB_USER_ID,
                                DB_PASSWORD)
                   );
        }

        /// <summary> CreateTable() using default database.
        ///           Will open and close DB connection from passed connection string </summary>
        /// <param name="aTableName">Name for the created table.</param>
        public static TriResult CreateTable(string aTableName, SqlConnection aConnection)
        {
            // A null connection returns FAIL here instead of falling through to the path that has
            // no connection.
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }

            return (CreateTable(aTableName,
                                aConnection,
                                null,       // No transaction passed in
                                DB_NAME,
                                DB_USER_ID,
                                DB_PASSWORD)
                   );
        }

        /// <summary> CreateTable() using default database.
        ///           Will open and close DB connection from passed connection string </summary>
        /// <param name="aTableName">Name for the created table.</param>
        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            // Both a connection and a transaction are required; a null transaction gives FAIL
            // rather than running without one.
            if (aTrans == null)
            {
                logger.Error("CreateTable: Null transaction not allowed");
                return TriResult.FAIL;
            }

            return (CreateTable(aTableName,
                                aConnection,
                                aTrans,
                                DB_NAME,
                                DB_USER_ID,
                                DB_PASSWORD)
                   );
        }

        /// <summary> CreateTable(). Will open and close DB connection.
        /// Note that password is provided in plaintext here so keep that in mind.
        /// </summary>
        /// <param name="aTableName">Name for the created table.</param>
        public static TriResult CreateTable(string aTableName,
                                            string aDbName,
                                            string aUserID, string aPassword)
        {
            // Uses the caller's database name and credentials with no connection or transaction.
            return (CreateTable(aTableName,
                                null,
                                null,       // No transaction passed in
                                aDbName,
                                aUserID,
                                aPassword)
                   );
        }

        /// <summary> CreateTable(). Will open and close DB connection from passed connection string. Can pass
        /// transaction.
        /// Note that password is provided in plaintext here so keep that in mind.
        /// </summary>
        /// <param name="aTableName">Name for the created table.</param>
        public static TriResult CreateTable(string aTableName,
                                            SqlConnection aConnection, SqlTransaction aTrans,
                                            string aDbName,
                                            string aUserID, string aPassword)
        {
            try
            {
                TriResult rslt;
                // For example, with aTableName 'AuthorizedHoursList' this gives CREATE TABLE
                // AuthorizedHoursList(UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), ...). The items
                // have no column here, and aTableName goes into the SQL text exactly as passed.
                string command = "CREATE TABLE " + aTableName + "("
                    + "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), CurIdx int, Header varchar(255)"
                    + ")";

                rslt = IdLibrary.RunSqlNonQuery(command, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("CreateTable: RunSql returned " + rslt);
                // The item table is created only after the parent table succeeds; a FAIL here
                // skips it.
                if (rslt == TriResult.FAIL) return rslt;

                // The item table name is fixed whatever aTableName is, and the insert, delete and
                // select code in this class use that same name.
                rslt = AuthorizedHoursItem.CreateTable("AuthorizedHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (rslt == TriResult.FAIL) return (TriResult.FAIL);

                // Will return failure or successful create
                return (rslt);
            }
            catch (Exception ex)
            {
                logger.Error("CreateTable: Got ex: " + ex);

                // Any exception becomes FAIL, so callers only need to check the result.
                return (TriResult.FAIL);
            }
        }

        /// <summary> DropTable(). Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name for the dropped table.</param>
        public static TriResult DropTable(string aTableName)
        {
            return (DropTable(aTableName,
                              null,
                              null,       // No transaction passed in
                              DB_NAME,
                              DB_USER_ID,
                              DB_PASSWORD)
                   );
        }

        /// <summary> DropTable(). Handles disconnecting to database. </summary>
        /// <param name="aTableName">Name for the dropped table.</param>
        public static TriResult DropTable(string aTableName,
                                          SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }

            return (DropTable(aTableName,
                              aConnection,
                              null,       // No transaction passed in
                              DB_NAME,
                              DB_USER_ID,
                              DB_PASSWORD)
                   );
        }

        /// <summary> DropTable(). Can pass transaction </summary>
        /// <param name="aTableName">Name for the dropped table.</param>
        public static TriResult DropTable(string aTableName,
                                          SqlConnection aConnection, SqlTransaction aTrans)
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

            return (DropTable(aTableName,
                              aConnection,
                              aTrans,
                              DB_NAME,
                              DB_USER_ID,
                              DB_PASSWORD)
                   );
        }

        /// <summary> DropTable(). Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name for the dropped table.</param>
        public static TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return (DropTable(aTableName,
                              null,
                              null,       // No transaction passed in
                              aDbName,
                              aUserID,
                              aPassword)
                   );
        }

        /// <summary> DropTable(). Handles connecting to passed connection and disconnecting.
        /// Can pass transaction. </summary>
        /// <param name="aTableName">Name for the dropped table.</param>
        public static TriResult DropTable(string aTableName,
                                          SqlConnection aConnection, SqlTransaction aTrans,
                                          string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult rslt;
                String command;

                // The name is schema-qualified, for example DROP TABLE dbo.AuthorizedHoursList.
                command = "DROP TABLE dbo." + aTableName;

                rslt = IdLibrary.RunSqlNonQuery(command, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("DropTable: RunSql returned " + rslt);
                // If the parent table cannot be dropped, for example because it does not exist,
                // the item table is left in place.
                if (rslt == TriResult.FAIL) return rslt;

                // The fixed-name item table is dropped second, with the same connection,
                // transaction and credentials as the parent.
                rslt = AuthorizedHoursItem.DropTable("AuthorizedHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                if (rslt == TriResult.FAIL) return (TriResult.FAIL);

                // Will return failure or successful drop
                return (rslt);
            }
            catch (Exception ex)
            {
                logger.Error("DropTable: Got ex: " + ex);

                return (TriResult.FAIL);
            }
        }

        /// <summary> InsertRecord(). Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name to insert into.</param>
        public TriResult InsertRecord(string aTableName)
        {
            return (InsertRecord(aTableName,
                                  null,
                                  null,       // No transaction passed in
                                  DB_NAME,
                                  DB_USER_ID,
                                  DB_PASSWORD)
                   );
        }

        /// <summary> InsertRecord(). Does not handle database connects </summary>
        /// <param name="aTableName">Name to insert into.</param>
        public TriResult InsertRecord(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }

            return (InsertRecord(aTableName,
                                  aConnection,
                                  null,       // No transaction passed in
                                  DB_NAME,
                                  DB_USER_ID,
                                  DB_PASSWORD)
                   );
        }

        /// <summary> InsertRecord(). Can pass transaction. </summary>
        /// <param name="aTableName">Name to insert into.</param>
        public TriResult InsertRecord(string aTableName, SqlConnection aConnection, 
                                      SqlTransaction aTrans)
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

            return (InsertRecord(aTableName,
                                  aConnection,
                                  aTrans,
                                  DB_NAME,
                                  DB_USER_ID,
                                  DB_PASSWORD)
                   );
        }

        /// <summary> InsertRecord(). Open by default DB name, will open and close connection. </summary>
        /// <param name="aTableName">Name to insert into.</param>
        public TriResult InsertRecord(string aTableName,
                                string aDbName,
                                string aUserID, string aPassword)
        {
            return (InsertRecord(aTableName,
                                  null,
                                  null,       // No transaction passed in
                                  aDbName,
                                  aUserID,
                                  aPassword)
                   );
        }

        /// <summary> InsertRecord(). Handles connecting to passed connection and disconnecting.
        /// Can pass transaction. </summary>
        /// <param name="aTableName">Name to insert into.</param>
        public TriResult InsertRecord(string aTableName,
                                      SqlConnection aConnection, SqlTransaction aTrans,
                                      string aDbName, string aUserID, string aPassword) 
        {
            try
            {
                TriResult rslt;
                String command;
                // For example, with IDs 'u' and 'l', CurIdx 1 and header 'aaa', this gives INSERT
                // INTO T (UpperID, LowerID, CurIdx, Header) Values ('u', 'l', 1, 'aaa'); The
                // strings go through SqlQuote, and CurIdx is written as a bare number.
                command = "INSERT INTO " + aTableName + " ("
                    + "UpperID, LowerID, CurIdx, Header"
                    + ") Values ("
                    + "'" + SqlQuote(mUpperID) + "', '" + SqlQuote(mLowerID) + "', " + mCurIdx + ", '" + SqlQuote(mHeader) + "'"
                    + ");";

                rslt = IdLibrary.RunSqlNonQuery(command, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("InsertRecord:2: RunSqlNonQuery returned " + rslt);
                // If the parent row fails, no item rows are attempted.
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: SQL INSERT command failed");
                    return (TriResult.FAIL);
                }

                // Insert all the sub tables
                foreach (AuthorizedHoursItem curObj in mTheList)
                {
                    // Items are inserted one at a time into the fixed AuthorizedHoursItem table.
                    // The first failure returns FAIL, and rows this call already wrote are not
                    // removed here.
                    rslt = curObj.InsertRecord("AuthorizedHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (rslt == TriResult.FAIL)
                    {
                        curObj.Logit(LogLevel.Error, "", "item.InsertRecord: Failed to insert:");
                        return (TriResult.FAIL);
                    }
                }

                // With items, this is the last item's result; with an empty list, it is the parent
                // insert's result.
                return (rslt);
            }
            catch (Exception ex)
            {
                logger.Error("InsertRecord: Got ex: " + ex);

                return (TriResult.FAIL);
            }
        }

        /// <summary> UpdateRecordByLowerId(). Handles opening and closing of connection </summary>
        /// <param name="aTableName">Name to update.</param>
        public TriResult UpdateRecordByLowerId(string aTableName)
        {
            return (UpdateRecordByLowerId(aTableName,
                                           null,
                                           null,       // No transaction passed in
                                           DB_NAME,
                                           DB_USER_ID,
                                           DB_PASSWORD)
                   );
        }

        /// <summary> UpdateRecordByLowerId(). Does not open an close connections  </summary>
        /// <param name="aTableName">Name to update.</param>
        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecord: Null connection not allowed");
                return TriResult.FAIL;
            }

            return (UpdateRecordByLowerId(aTableName,
                                           aConnection,
                                           null,       // No transaction passed in
                                           DB_NAME,
                                           DB_USER_ID,
                                           DB_PASSWORD)
                   );
        }

        /// <summary> UpdateRecordByLowerId(). Does not open an close connections  </summary>
        /// <param name="aTableName">Name to update.</param>
        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)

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

            return (UpdateRecordByLowerId(aTableName,
                                           aConnection,
                                           aTrans,
                                           DB_NAME,
                                           DB_USER_ID,
                                           DB_PASSWORD)
                   );
        }

        /// <summary> UpdateRecordByLowerId(). Will open by default DB name, will open and close connection. </summary>
        /// <param name="aTableName">Name to update.</param>
        public TriResult UpdateRecordByLowerId(string aTableName,
                                               string aDbName,
                                               string aUserID, string aPassword)
        {
            return (UpdateRecordByLowerId(aTableName,
                                          null,
                                          null,       // No transaction
                                          aDbName,
                                          aUserID,
                                          aPassword)
                   );
        }

        /// <summary> UpdateRecordByLowerId(). Handles connecting to passed connection and disconnecting.
        /// Can pass transaction. </summary>
        /// <param name="aTableName">Name to update.</param>
        public TriResult UpdateRecordByLowerId(string aTableName,
                                               SqlConnection aConnection, SqlTransaction aTrans,
                                               string aDbName, string aUserID, string aPassword) 
        {
            try
            {
                TriResult rslt;
                String command;
                // LowerID is both set and matched, so it acts as the row key and cannot be changed
                // by this method, while UpperID, CurIdx and Header are overwritten. For example:
                // UPDATE T SET UpperID = 'u', LowerID = 'l', CurIdx = 1, Header = 'aaa' WHERE
                // LowerID ='l';
                command = "UPDATE " + aTableName + " SET "
                    + "UpperID = '" + SqlQuote(mUpperID) + "', "
                         + "LowerID = '" + SqlQuote(mLowerID) + "', "
                         + "CurIdx = " + mCurIdx + ", "
                         + "Header = '" + SqlQuote(mHeader) + "'"
                    + " WHERE LowerID ="
                    + "'" + SqlQuote(mLowerID) + "'"
                    + ";";

                rslt = IdLibrary.RunSqlNonQuery(command, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("UpdateRecordByLowerId:2: RunSqlNonQuery returned " + rslt);
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return (TriResult.FAIL);
                }

                // Update all the sub tables
                foreach (AuthorizedHoursItem curObj in mTheList)
                {
                    // Each item updates its own row by its own key. Items removed from mTheList
                    // since the insert are not deleted, and items added since are passed to the
                    // item update, not to an insert.
                    rslt = curObj.UpdateRecordByLowerId("AuthorizedHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (rslt == TriResult.FAIL)
                    {
                        curObj.Logit(LogLevel.Error, "", "item.UpdateRecordByLowerId: Failed to insert:");
                        return (TriResult.FAIL);
                    }
                }


                // With items, this is the last item's result; otherwise it is the parent update's
                // result.
                return (rslt);
            }
            catch (Exception ex)
            {
                logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
                return (TriResult.FAIL);
            }
        }

        /// <summary> DeleteRecordByLowerId. Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByLowerId(string aTableName)
        {
            // Every DeleteRecordByLowerId overload turns mLowerID into the where clause LowerID =
            // '<id>' and hands it to DeleteRecordByWhere, which also removes the item rows.
            return (DeleteRecordByWhere(aTableName,
                                        null,
                                        null,       // No transaction
                                        DB_NAME,
                                        DB_USER_ID,
                                        DB_PASSWORD,
                                        "LowerID = '" + SqlQuote(mLowerID) + "'"));
        }

        /// <summary> DeleteRecord(). Does not handle connecting to database. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }

            return (DeleteRecordByWhere(aTableName,
                                        aConnection,
                                        null,       // No transaction
                                        DB_NAME,
                                        DB_USER_ID,
                                        DB_PASSWORD,
                                        "LowerID = '" + SqlQuote(mLowerID) + "'"));
        }

        /// <summary> DeleteRecord(). Does not handle connecting to database. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByLowerId(string aTableName,
                                               SqlConnection aConnection, SqlTransaction aTrans)

        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }

            return (DeleteRecordByWhere(aTableName,
                                        aConnection,
                                        aTrans,
                                        DB_NAME,
                                        DB_USER_ID,
                                        DB_PASSWORD,
                                        "LowerID = '" + SqlQuote(mLowerID) + "'"));
        }

        /// <summary> DeleteRecordByLowerId. Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            return (DeleteRecordByWhere(aTableName,
                                        null,
                                        null,       // No transaction
                                        aDbName,
                                        aUserID,
                                        aPassword,
                                        "LowerID = '" + SqlQuote(mLowerID) + "'"));
        }

        /// <summary> DeleteRecordByLowerId(). Handles connecting to database and 
        /// disconnecting, can pass transaction. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByLowerId(string aTableName,
                                               SqlConnection aConnection, SqlTransaction aTrans,
                                               string aDbName, string aUserID, string aPassword)
        {
            // This overload has no null checks; a null connection and transaction pass straight
            // through.
            return (DeleteRecordByWhere(aTableName,
                                        aConnection,
                                        aTrans,
                                        aDbName,
                                        aUserID,
                                        aPassword,
                                        "LowerID = '" + SqlQuote(mLowerID) + "'"));
        }

        /// <summary> DeleteRecordByWhere(). Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByWhere(string aTableName, string aWhereClause)
        {
            return (DeleteRecordByWhere(aTableName,
                                        null,
                                        null,       // No transaction
                                        DB_NAME,
                                        DB_USER_ID,
                                        DB_PASSWORD,
                                        aWhereClause));
        }

        /// <summary> DeleteRecord(). Does not handle connecting to database. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection,
                                             string aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }

            return (DeleteRecordByWhere(aTableName,
                                        aConnection,
                                        null,       // No transaction
                                        DB_NAME,
                                        DB_USER_ID,
                                        DB_PASSWORD,
                                        aWhereClause));
        }

        /// <summary> DeleteRecord(). Does not handle connecting to database. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByWhere(string aTableName,
                                             SqlConnection aConnection, SqlTransaction aTrans,
                                             string aWhereClause)

        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            if (aTrans == null)
            {
                logger.Error("DeleteRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }

            return (DeleteRecordByWhere(aTableName,
                                        aConnection,
                                        aTrans,
                                        DB_NAME,
                                        DB_USER_ID,
                                        DB_PASSWORD,
                                        aWhereClause));
        }

        /// <summary> DeleteRecordByWhere(). Handles connecting to database and disconnecting. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByWhere(string aTableName, string aDbName, string aUserID, string aPassword,string aWhereClause)
        {
            return (DeleteRecordByWhere(aTableName,
                                        null,
                                        null,       // No transaction
                                        aDbName,
                                        aUserID,
                                        aPassword,
                                        aWhereClause));
        }

        /// <summary> DeleteRecordByWhere(). Handles connecting to database and 
        /// disconnecting, can pass transaction. </summary>
        /// <param name="aTableName">Name to delete from.</param>
        public TriResult DeleteRecordByWhere(string aTableName,
                                             SqlConnection aConnection, SqlTransaction aTrans,
                                             string aDbName, string aUserID, string aPassword,
                                             string aWhereClause)
        {
            try
            {
                TriResult rslt;
                String command;

                // Delete the sub table rows of the rows that the where clause matches first
                rslt = IdLibrary.RunSqlNonQuery("DELETE FROM AuthorizedHoursItem WHERE UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ");",
                                                aConnection, aTrans, aDbName, aUserID, aPassword);
                // The item rows go first because their subquery finds the parents through LowerID;
                // deleting the parent rows first would leave the items unmatched and still in the
                // table. For example, the clause LowerID = 'l' removes the items whose UpperID is
                // 'l', then the parent row.
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: Failed to delete the sub table rows");
                    return (TriResult.FAIL);
                }

                // Now delete this table

                command = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

                // aWhereClause is used as raw SQL in both statements, so any values inside it must
                // already be quoted, as the LowerId overloads do with SqlQuote.
                rslt = IdLibrary.RunSqlNonQuery(command, aConnection, aTrans, aDbName, aUserID, aPassword);
                if (rslt == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return (TriResult.FAIL);
                }
                logger.Trace("DeleteRecordByWhere: RunSql returned " + rslt);

                // Returns the parent delete's result; a where clause that matches no rows is
                // passed to RunSqlNonQuery like any other.
                return (rslt);
            }
            catch (Exception ex)
            {
                logger.Error("DeleteRecordByWhere: Got ex: " + ex);
                return (TriResult.FAIL);
            }
        }

        /// <summary> SqlOpen(). Opens a reader on the passed connection. </summary>
        /// <param name="aTableName">Name to select from.</param>
        public SqlDataReader SqlOpen(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            SqlDataReader myReader = null;

            try
            {
                // The column order here sets the ordinals that SqlRead uses: 0 UpperID, 1 LowerID,
                // 2 CurIdx, 3 Header.
                string command = "SELECT "
                    + "UpperID, LowerID, CurIdx, Header"
                    + " FROM " + aTableName + " WHERE " + aWhereClause + ";";
                logger.Trace("SqlOpen: command=[" + command + "]");

                // The command is given no transaction, so call this only when the connection has
                // no open transaction, because SqlClient rejects commands that lack the pending
                // transaction. TestDatabase commits before each read-back.
                SqlCommand myCommand = new SqlCommand(command, aConnection);
                myReader = myCommand.ExecuteReader();

                // The caller owns the returned reader and must close it; only one reader can be
                // open on a connection unless multiple active result sets are enabled.
                return (myReader);
            }
            catch (Exception ex)
            {
                logger.Error("SqlOpen: Got ex: " + ex);
                if ((myReader != null) && !myReader.IsClosed) myReader.Close();
                // Null signals failure, and any reader that did open is closed first.
                return (null);
            }
        }

        /// <summary> SqlRead(). Leaves it to the caller to call myReader.Close().</summary>
        /// <param name="myReader">SqlDataReader to read from.</param>
        public TriResult SqlRead(SqlDataReader myReader)
        {
            try
            {
                // Reads one row per call. NOTFOUND means there are no more rows, and the reader is
                // left open for the caller.
                Boolean rsltBool = myReader.Read();
                if (!rsltBool)
                {
                    return (TriResult.NOTFOUND);
                }

                // MyReader field zero is the ID
                mUpperID = myReader.GetGuid(0).ToString();
                mLowerID = myReader.GetGuid(1).ToString();
                // The items are not in this row, so the list is cleared here and
                // SqlSelectSubrecords fills it afterwards.
                mTheList = new List<AuthorizedHoursItem>();
                mCurIdx = myReader.GetInt32(2);
                // GetString throws on a database NULL, as do GetGuid and GetInt32, so a row with a
                // NULL column ends as FAIL with the reader closed. Fields set before the throw
                // keep their new values.
                mHeader = myReader.GetString(3);

                return (TriResult.SUCCESS);
            }
            catch (Exception ex)
            {
                logger.Error("SqlRead: Got ex: " + ex);
                // The reader is closed here on failure, so callers check IsClosed before closing
                // it again, as SqlSelectSubrecords does.
                if ((myReader != null) && !myReader.IsClosed) myReader.Close();
                return TriResult.FAIL;
            }
        }

        /// <summary> SqlSelectByLowerId. Reads the record and its items over the passed connection. </summary>
        /// <param name="aTableName">Name to select from.</param>
        public TriResult SqlSelectByLowerId(string aTableName, SqlConnection aConnection)
        {
            // Reloads this object from the row whose LowerID matches the current mLowerID, so
            // LowerIDValue must be set before calling.
            return (SqlSelectByWhere(aTableName,
                                      aConnection,
                                      "LowerID = '" + SqlQuote(mLowerID) + "'"));
        }

        /// <summary> SqlSelectByWhere. Reads the record and its items over the passed connection. </summary>
        /// <param name="aTableName">Name to select from.</param>
        public TriResult SqlSelectByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            SqlDataReader myReader = null;

            try
            {
                logger.Trace("SqlSelectByWhere:1: aTableName='" + aTableName + "', aWhereClause='" + aWhereClause + "'");
                myReader = SqlOpen(aTableName, aConnection, aWhereClause);
                if (myReader == null) return (TriResult.FAIL);

                // Only the first matching row is read; any further rows that match the where
                // clause are ignored.
                TriResult rslt = SqlRead(myReader);
                logger.Trace("SqlSelectByWhere:2: SqlRead returned " + rslt);
                // Closed before the items are loaded, because the item query opens its own reader
                // on the same connection.
                if (!myReader.IsClosed) myReader.Close();
                // NOTFOUND is passed back unchanged, which is the result
                // TestDatabaseFinalRecordDelete expects after a delete.
                if (rslt != TriResult.SUCCESS) return rslt;

                // Get the subtable items
                return (SqlSelectSubrecords(aConnection));
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectByWhere: Got ex: " + ex);

                if ((myReader != null) && !myReader.IsClosed) myReader.Close();
                return (TriResult.FAIL);
            }
        }

        /// <summary> SqlSelectSubrecords(). Database connection must exist when called.</summary>
        public TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
            SqlDataReader myReader = null;
            TriResult rslt = TriResult.SUCCESS;
            try
            {
                // The items whose UpperID equals this record's LowerID are its children, the same
                // link AddItem sets.
                string whereClause = "UpperID = '" + SqlQuote(mLowerID) + "'";
                logger.Trace("SqlSelectSubrecords:1: whereClause='" + whereClause + "'");

                // One item object is reused as the read buffer for every row.
                AuthorizedHoursItem hoursItem = new AuthorizedHoursItem();
                myReader = hoursItem.SqlOpen("AuthorizedHoursItem", aConnection, whereClause);
                if (myReader == null)
                {
                    logger.Info("SqlSelectSubrecords: SqlOpen(AuthorizedHoursItem) failed");
                    return TriResult.FAIL;
                }

                for(;;)
                {
                    rslt = hoursItem.SqlRead(myReader);
                    if (rslt == TriResult.FAIL)
                    {
                        logger.Info("SqlSelectSubrecords: SqlRead() failed");
                        if (!myReader.IsClosed) myReader.Close();
                        return TriResult.FAIL;
                    }
                    if (rslt == TriResult.NOTFOUND)
                    {
                        // No more items; a record with none is still found
                        rslt = TriResult.SUCCESS;
                        break;
                    }
                    // Each row is copied into a new item. Adding hoursItem itself would put the
                    // same object in the list once per row, with every entry showing the last row
                    // read. Items are appended, so calling this twice without a fresh SqlRead
                    // duplicates them.
                    mTheList.Add(new AuthorizedHoursItem(hoursItem));
                    rslt = TriResult.SUCCESS;
                };

                // Closed before the loop below, because each item's own subrecord query needs the
                // connection free of open readers.
                if (!myReader.IsClosed) myReader.Close();

                foreach (AuthorizedHoursItem curObj in mTheList)
                {
                    // Goes one level down: each item loads its own children, and the first FAIL
                    // stops the rest.
                    if (curObj.SqlSelectSubrecords(aConnection) == TriResult.FAIL) return TriResult.FAIL;
                }

                // Will return success
                return (rslt);
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectSubrecords: Got ex: " + ex);

                return (TriResult.FAIL);
            }
        }


        /// <summary> Test database creation and inserts. Returns true on if no errors, else false.
        /// 
        /// Note that password is provided in plaintext here so keep that in mind.
        /// </summary>
        public static bool TestDatabase(bool aDeleteAtEnd,
                                        string aDbName, string aUserID, string aPassword)
        {
            TriResult rslt;
            AuthorizedHoursList hoursList;
            string testWhereClause;

            // Get sample in-memory list
            string testUpperID = Guid.NewGuid().ToString();
            logger.Info("");    // Make log easier to read
            logger.Info("TestDatabase:1: upperID=" + testUpperID);

            try
            {
                // BuildSample(..., 1) gives a list whose UpperID is testUpperID, with a fresh
                // LowerID and three items. The later read-backs find it through testUpperID.
                hoursList = AuthorizedHoursList.BuildSample(testUpperID, 1);
                hoursList.Logit(LogLevel.Info, "", "TestDatabase: Sample list:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Build sample list test got ex: " + ex);
                return false;
            }

            // Connect to database
            logger.Info("TestDatabase:2: Testing OpenDb");
           
            SqlConnection myConnection;
            try
            {
                // One connection serves the whole test, and every failure path below closes it
                // before returning false.
                myConnection = IdLibrary.OpenDbConnection(null, aDbName, aUserID, aPassword);
                if (myConnection == null)
                {
                    logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Open test got ex: " + ex);
                return false;
            }

            SqlTransaction trans = null;

            logger.Info("TestDatabase:3: Testing initial DropTable");

            try
            {
                // Each step runs in its own transaction, committed before the next step starts, so
                // a later failure does not undo tables already created or dropped.
                trans = myConnection.BeginTransaction();

                // Drop first to easy repeated testing without clearing database.
                rslt = DropTable("AuthorizedHoursList", myConnection, trans);
                // Errors from this first drop are logged and ignored, and the transaction is still
                // committed after this block.
                if (IdLibrary.AnyIdError(rslt))
                {
                    // Expect this to error if table hasn't been created ever
                    logger.Info("TestDatabase: Initial drop of 'AuthorizedHoursList' returned " + rslt + ", ignore");
                }
                else
                {
                    logger.Info("TestDatabase: Initial drop of 'AuthorizedHoursList' returned " + rslt);
                }
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: DropTable test got ex: " + ex);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                myConnection.Close();
                return false;
            }

            // Reached whether or not the drop succeeded.
            trans.Commit(); trans = null;

            logger.Info("TestDatabase:4: Testing CreateTable");
            
            try
            {
                trans = myConnection.BeginTransaction();

                // Creates both the parent table and the AuthorizedHoursItem table; any error rolls
                // back and ends the test.
                rslt = CreateTable("AuthorizedHoursList", myConnection, trans);
                if (IdLibrary.AnyIdError(rslt))
                {
                    logger.Info("TestDatabase: Create of 'AuthorizedHoursList' failed (Cnt=" + rslt + ")");
                    if (trans != null)
                    {
                        trans.Rollback();
                        trans = null;
                    }
                    myConnection.Close();
                    return false;
                }
                logger.Info("TestDatabase: Create of 'AuthorizedHoursList' success");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: CreateTable test got ex: " + ex);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                myConnection.Close();
                return false;
            }

            trans.Commit(); trans = null;

            // Insert record
            logger.Info("TestDatabase:5: Testing InsertRecord");
            try
            {
                trans = myConnection.BeginTransaction();

                // Inserts the parent row and its three items in one transaction, which is
                // committed only when InsertRecord reports no error.
                rslt = hoursList.InsertRecord("AuthorizedHoursList", myConnection, trans);
                if (IdLibrary.AnyIdError(rslt))
                {
                    logger.Info("TestDatabase: Insert of " + hoursList.GetCount() + " recs failed (Rslt=" + rslt + ")");
                    if (trans != null)
                    {
                        trans.Rollback();
                        trans = null;
                    }
                    myConnection.Close();
                    return false;
                }
                // Committed before the read-back, because SqlSelectByWhere sends its commands
                // without a transaction.
                trans.Commit(); trans = null;

                AuthorizedHoursList readList = new AuthorizedHoursList();
                testWhereClause = "UpperID = '" + testUpperID + "'";
                // Reads into a fresh object by UpperID, which also loads the items through
                // SqlSelectSubrecords. Any result but SUCCESS, NOTFOUND included, fails the test.
                rslt = readList.SqlSelectByWhere("AuthorizedHoursList", myConnection, testWhereClause);
                if (rslt != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:5.4: Failed to get " + hoursList.GetCount() + " records from db, rslt=" + rslt + ".");
                    myConnection.Close();
                    return false;
                }
                readList.Logit(LogLevel.Info, "", "TestDatabase: After insert");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                myConnection.Close();
                return false;
            }

            // Update record
            logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
            
            try
            {
                // First update the data, this does not affect the database.
                bool boolRslt = hoursList.UpdateSample();
                // UpdateSample changed only the in-memory items, so the database still holds the
                // inserted values until the update below.
                if (!boolRslt)
                {
                    logger.Info("TestDatabase: Update Sample for 'AuthorizedHoursList' failed ");
                    myConnection.Close();
                    return false;
                }

                // Then update the database.
                trans = myConnection.BeginTransaction();

                // Updates by the list's LowerID and each item's own key, and commits only on
                // SUCCESS.
                rslt = hoursList.UpdateRecordByLowerId("AuthorizedHoursList", myConnection, trans);
                if (rslt != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase: Update of " + hoursList.GetCount() + " recs failed (Cnt=" + rslt + ")");
                    if (trans != null)
                    {
                        trans.Rollback();
                        trans = null;
                    }
                    myConnection.Close();
                    return false;
                }
                hoursList.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");
                trans.Commit(); trans = null;

                AuthorizedHoursList readList = new AuthorizedHoursList();
                testWhereClause = "UpperID = '" + testUpperID + "'";
                rslt = readList.SqlSelectByWhere("AuthorizedHoursList", myConnection, testWhereClause);
                if (rslt != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:6.4: Failed to get " + hoursList.GetCount() + " records from db, readResult=" + rslt + ".");
                    myConnection.Close();
                    return false;
                }
                readList.Logit(LogLevel.Info, "", "TestDatabase: After update:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                myConnection.Close();
                return false;
            }

            // When aDeleteAtEnd is false, the tables and rows stay in the database, and the next
            // run's first drop clears them.
            if (aDeleteAtEnd)
            {
                // Delete the record
                if (!TestDatabaseFinalRecordDelete(testUpperID, myConnection, hoursList, testWhereClause))
                {
                    logger.Info("TestDatabase: TestDatabaseFinalTableDelete() failed");
                    myConnection.Close();
                    return false;
                }

                // Finally drop the table
                if (!TestDatabaseDropTable(myConnection))
                {
                    logger.Info("TestDatabase: TestDatabaseDropTable(AuthorizedHoursItem) failed");
                    myConnection.Close();
                    return false;
                }
            }

            // Success
            logger.Info("TestDatabase: tests completed successfully");
            myConnection.Close();
            return (true);
        }

        //------------------------------------
        //  Implement the standalone classTester that can be called
        //------------------------------------
        /// Does final testing of database records and tables. Split off into separate function for readability.
        public static bool TestDatabaseFinalRecordDelete(string aUpperID, SqlConnection myConnection,
                                                         AuthorizedHoursList sampleList, string whereClause)
        {
            // Delete the record
            logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByLowerId");

            TriResult rslt;
            AuthorizedHoursList readList;
            SqlTransaction trans = null;
            String testWhereClause;

            try
            {
                // Deletes by the sample's LowerID, which also removes its item rows, in a
                // transaction committed on SUCCESS.
                trans = myConnection.BeginTransaction();

                rslt = sampleList.DeleteRecordByLowerId("AuthorizedHoursList", myConnection, trans);
                if (rslt != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseFinalRecordDelete: Delete of " + sampleList.GetCount() + " recs failed (Cnt=" + rslt + ")");
                    if (trans != null)
                    {
                        trans.Rollback();
                        trans = null;
                    }
                    return false;
                }
                trans.Commit(); trans = null;

                readList = new AuthorizedHoursList();
                testWhereClause = "UpperID = '" + aUpperID + "'";
                // After the delete the row must be gone, so only NOTFOUND counts as a pass;
                // SUCCESS and FAIL both return false.
                rslt = readList.SqlSelectByWhere("AuthorizedHoursList", myConnection, testWhereClause);
                if (rslt != TriResult.NOTFOUND)
                {
                    logger.Info("TestDatabaseFinalRecordDelete:4: Failed to delete " + sampleList.GetCount() + " records from db.");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByLowerId test got ex: " + ex);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                return false;
            }
        }

        //------------------------------------
        //  Implement the standalone classTester that can be called
        //------------------------------------
        /// Does final table drop. Split off into separate function for readability.
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
            // Delete the table
            logger.Info("TestDatabaseDrop:1: Testing final DropTable");

            TriResult rslt;
            SqlTransaction trans = null;

            try
            {
                // Drops the parent table and then the item table. Unlike the first drop in
                // TestDatabase, any result but SUCCESS fails here.
                trans = myConnection.BeginTransaction();

                rslt = DropTable("AuthorizedHoursList", myConnection, trans);
                if (rslt != IdLibrary.TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseDrop: Final drop of 'AuthorizedHoursList' returned " + rslt + ", returning false");
                    if (trans != null)
                    {
                        trans.Rollback();
                        trans = null;
                    }
                    return false;
                }
                logger.Info("TestDatabaseDrop: test completed successfully");
                trans.Commit(); trans = null;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseDrop: got ex: " + ex);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                return false;
            }
        }
    }
}
