/*
 * Keeps a keyed group of ChildHoursItem records and moves it between memory, XML files and two SQL
 * Server tables. The list's LowerID is the link between them: AddItem stamps it into each item's
 * UpperID, the item table is read and deleted by UpperID matching it, and the list row itself is
 * updated or deleted by LowerID. Writes store the list row first and then its items, deletes
 * remove items before list rows, and a read loads one list row, closes that reader, then loads its
 * items and lets each item load its own. Lookup helpers scan the in-memory list linearly, and
 * static testers build samples and run the XML file and database round trips.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace ChildCare
{
    using static IdLibrary;

    /// <summary>
    /// Serializable marks the type for runtime serialization; the XML path goes through
    /// XmlSerializer instead, which reads and writes the public read-write properties, so the
    /// ...Value properties below decide what an XML file holds.
    /// </summary>
    [Serializable()]
    public class ChildHoursList
    {
        /// <summary>
        /// Holds the namespace-qualified type name, ChildCare.ChildHoursList; as a static field it
        /// is not part of the XML.
        /// </summary>
        public static string CLASS_NAME = typeof (ChildHoursList).ToString ();
        /// <summary>
        /// Shared by every instance and by the static testers, so all log output from this class
        /// goes through one logger named after the class.
        /// </summary>
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger ();

        /// <summary>
        /// Key of the owning record. BuildSample sets it from its argument, and the database tests
        /// find the list row by this value.
        /// </summary>
        private String mUpperID;
        /// <summary>
        /// This list's own key. AddItem copies it into each item's UpperID, and
        /// SqlSelectSubrecords, DeleteRecordByWhere and the ...ByLowerId methods all match on it,
        /// so once items are saved, giving the list a new LowerID means they are no longer found
        /// under it.
        /// </summary>
        private String mLowerID;

        /// <summary>
        /// The owned items. AddItem and Set(ChildHoursList) store copies, but the list-taking Set
        /// and the TheListValue setter keep the caller's item objects.
        /// </summary>
        private List <ChildHoursItem> mTheList;
        /// <summary>
        /// Position read by GetCurrentItem; -1 after Reset means no current item. Nothing in this
        /// class range-checks it or shifts it when items are added or removed.
        /// </summary>
        private int mCurIdx;

        /// <summary>
        /// Free text stored in the Header varchar(255) column, so a value longer than 255
        /// characters does not fit the database row.
        /// </summary>
        private String mHeader;

        /// <summary>
        /// The ...Value properties pass values straight through with no checks; they are also what
        /// XmlSerializer uses to write and rebuild the object.
        /// </summary>
        public String UpperIDValue
        {
            get { return mUpperID; }
            set { mUpperID = value;  }
        }
        public String LowerIDValue 
        {
            get { return mLowerID; }
            set { mLowerID = value; }
        }

        /// <summary>
        /// Returns the live list, so items added through it skip AddItem's UpperID stamping. The
        /// setter keeps the reference as given; a null value makes every method here that reads
        /// Count throw.
        /// </summary>
        public List <ChildHoursItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }
        public int CurIdxValue 
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        public String HeaderValue
        {
            get { return mHeader; }
            set { mHeader = value; }
        }

        /// <summary>
        /// Bounds-checked access: an index outside 0..Count-1 gives null on get and is silently
        /// ignored on set, so a caller cannot tell a miss from a stored null. XmlIgnore keeps the
        /// serializer from treating it as data.
        /// </summary>
        [XmlIgnore]
        public ChildHoursItem this[int index]
        {
            get
            {
                if ( (index < 0) || (index >= mTheList.Count) ) return null;
                return mTheList [ index ];
            }
            set
            {
                if ( (index < 0) || (index >= mTheList.Count) ) return;
                mTheList [ index ] = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor; this one starts from Reset's defaults,
        /// which SqlSelectByWhere and ReadFile then overwrite.
        /// </summary>
        public ChildHoursList ()
        {
            Reset();
        }

        /// <summary>
        /// Goes through the field-wise Set, so the list object is new but its items are the
        /// caller's own objects.
        /// </summary>
        public ChildHoursList (String aUpperID, String aLowerID, List <ChildHoursItem> aTheList,
                    int aCurIdx, String aHeader) 
        {
            Set ( aUpperID, aLowerID, aTheList, aCurIdx, aHeader );
        }

        /// <summary>
        /// Copy constructor: through Set(ChildHoursList) every item is rebuilt with
        /// ChildHoursItem's copy constructor, so the copy's item objects are not the source's.
        /// </summary>
        public ChildHoursList (ChildHoursList aItem) 
        {
            Set ( aItem );
        }

        /// <summary>
        /// Puts the object back to its defaults: both keys the same fixed GUID string, an empty new
        /// list, no current item and the header marker shown.
        /// </summary>
        public void Reset ()
        {
            mUpperID = "00000000-0000-0000-0000-000000000000";
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mTheList = new List <ChildHoursItem> ();
            mCurIdx = -1;
            mHeader = "unused";
        }

        /// <summary>
        /// A null aTheList makes the List constructor throw ArgumentNullException after both IDs
        /// are already assigned, leaving the object partly updated.
        /// </summary>
        public void Set ( String aUpperID, String aLowerID, 
                List <ChildHoursItem> aTheList, int aCurIdx, String aHeader )
        {
            mUpperID = aUpperID;
            mLowerID = aLowerID;
            mTheList = new List <ChildHoursItem> (aTheList);
            mCurIdx = aCurIdx;
            mHeader = aHeader;
        }

        /// <summary>
        /// Copies another list's fields, rebuilding each item. A null aFrom throws
        /// NullReferenceException before any field changes, which ReadFile turns into a false
        /// return when FromXML yields null.
        /// </summary>
        public void Set ( ChildHoursList aFrom )
        {
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            mTheList = aFrom.mTheList.ConvertAll ( item => new ChildHoursItem ( item ) );
            mCurIdx = aFrom.mCurIdx;
            mHeader = aFrom.mHeader;
        }

        /// <summary>
        /// Stores a copy, never the caller's object, and overwrites the copy's UpperID with this
        /// list's LowerID so the item links to this list in memory and, after InsertRecord, in the
        /// item table. Later changes to the passed item do not reach the list.
        /// </summary>
        public void AddItem (ChildHoursItem item)
        {
            ChildHoursItem newOne = new ChildHoursItem (item);

            // call ChildHoursList method to set proper UpperID in child
            newOne.UpperIDValue = mLowerID;

            mTheList.Add ( newOne );
        }

        public int GetCount ()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Same bounds rule as the indexer: out-of-range gives null rather than an exception.
        /// </summary>
        public ChildHoursItem GetItem ( int idx )
        {
            if ( (idx < 0) || (idx >= mTheList.Count) ) return null;
            return mTheList [ idx ];
        }

        /// <summary>
        /// Returns false for an out-of-range index instead of throwing. mCurIdx is not adjusted:
        /// with items [A, B, C] and mCurIdx 1, RemoveAt(0) leaves GetCurrentItem returning C.
        /// </summary>
        public bool RemoveAt ( int aIdx )
        {
            if ( (aIdx < 0) || (aIdx >= mTheList.Count) ) return false;
            mTheList.RemoveAt ( aIdx );
            return true;
        }

        /// <summary>
        /// Lets foreach walk the items. The yielded objects are the stored ones, so changes made
        /// inside the loop stick, as Tester relies on when relinking UpperIDs. Adding or removing
        /// items during the walk makes the List enumerator throw InvalidOperationException.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach ( ChildHoursItem obj in mTheList )
            {
                yield return obj;
            }
        }

        /// <summary>
        /// Linear scan for the first item whose UpperID equals aValue, or -1. String == is ordinal
        /// and case-sensitive, so the same GUID spelled in another case does not match; with
        /// duplicates the lowest index wins.
        /// </summary>
        public int FindUpperID ( String aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.UpperIDValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        /// <summary>
        /// Same search as FindUpperID but returns the item itself, or null when nothing matches.
        /// </summary>
        public ChildHoursItem GetUpperID ( String aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.UpperIDValue == aValue ) return aItem;
            }
            return null;
        }

        /// <summary>
        /// First-match scan over item LowerIDs; GetLowerID below returns the item instead of its
        /// index.
        /// </summary>
        public int FindLowerID ( String aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.LowerIDValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        public ChildHoursItem GetLowerID ( String aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.LowerIDValue == aValue ) return aItem;
            }
            return null;
        }

        /// <summary>
        /// First-match scan on RequestIDValue; -1 when absent. Because string == accepts null, a
        /// null aValue matches the first item whose RequestID is null.
        /// </summary>
        public int FindRequestID ( String aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.RequestIDValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        public ChildHoursItem GetRequestID ( String aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.RequestIDValue == aValue ) return aItem;
            }
            return null;
        }

        /// <summary>
        /// Exact integer match on the Monday count. Several items may share a count and only the
        /// first index is returned: counts [8, 6, 8] searched for 8 give 0.
        /// </summary>
        public int FindMondayHours ( int aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.MondayHoursValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first item with that Monday count, or null.
        /// </summary>
        public ChildHoursItem GetMondayHours ( int aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.MondayHoursValue == aValue ) return aItem;
            }
            return null;
        }

        /// <summary>
        /// Tuesday through Friday repeat the Monday pattern: each Find gives the first index or -1,
        /// each Get the first item or null.
        /// </summary>
        public int FindTuesdayHours ( int aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.TuesdayHoursValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        public ChildHoursItem GetTuesdayHours ( int aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.TuesdayHoursValue == aValue ) return aItem;
            }
            return null;
        }

        public int FindWednesdayHours ( int aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.WednesdayHoursValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        public ChildHoursItem GetWednesdayHours ( int aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.WednesdayHoursValue == aValue ) return aItem;
            }
            return null;
        }

        public int FindThursdayHours ( int aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.ThursdayHoursValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        public ChildHoursItem GetThursdayHours ( int aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.ThursdayHoursValue == aValue ) return aItem;
            }
            return null;
        }

        public int FindFridayHours ( int aValue )
        {
            int idx = 0;
            while ( idx < mTheList.Count )
            {
                ChildHoursItem aItem = mTheList [ idx ];
                if ( aItem.FridayHoursValue == aValue ) return idx;
                idx++;
            }
            return -1;
        }

        public ChildHoursItem GetFridayHours ( int aValue )
        {
            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( aItem.FridayHoursValue == aValue ) return aItem;
            }
            return null;
        }

        /// <summary>
        /// Returns the item at mCurIdx, or null when it is negative or past the end. The Tester's
        /// list1 has CurIdx 2 and one item, so it gets null; a BuildSample list has CurIdx 1 and
        /// three items, so it gets the second item.
        /// </summary>
        public ChildHoursItem GetCurrentItem ()
        {
            if ( (mCurIdx < 0) || (mCurIdx >= mTheList.Count) ) return null;
            return mTheList [ mCurIdx ];
        }

        /// <summary>
        /// Null-tolerant wrapper for log text: yields the literal null instead of throwing on a
        /// null list.
        /// </summary>
        public static string ToStringP (ChildHoursList aValue)
        {
            if ( aValue == null ) return "null";
            return aValue.ToString();
        }

        /// <summary>
        /// One-line summary of the fields. mTheList.ToString() prints the List type name rather
        /// than its items; LogitToString gives the per-item detail.
        /// </summary>
        public override string ToString()
        {
            return "mUpperID=" + mUpperID
                + ", mLowerID=" + mLowerID
                + ", mTheList='" + mTheList.ToString() + "'"
                + ", mCurIdx=" + mCurIdx
                + ", mHeader='" + mHeader + "'";
        }

        /// <summary>
        /// Builds the multi-line dump and sends it to the logger at aLevel.
        /// </summary>
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            logger.Log(aLevel, LogitToString(aLevel, aIndent, aHeader));
        }

        /// <summary>
        /// Same as Logit but uses LogitLToString, which calls each item's LogitLToString.
        /// </summary>
        public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            logger.Log(aLevel, LogitLToString(aLevel, aIndent, aHeader));
        }

        /// <summary>
        /// Returns an empty string when WithinLoggerLevel rejects aLevel, skipping the build.
        /// Otherwise it emits a leading blank line, a header line with CurIdx and the item count,
        /// each item's dump indented four more spaces and labeled [0]:, [1]: and so on, then the
        /// keys and header, and a closing line without a trailing newline.
        /// </summary>
        public string LogitToString (NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            StringBuilder buf;
            int i;

            if ( !WithinLoggerLevel(aLevel) ) return "";

            buf = new StringBuilder ();
            buf.AppendLine ();
            buf.AppendLine (aIndent + aHeader
                + " ChildHoursList. CurIdx=" + mCurIdx 
                + ", item count=" + mTheList.Count + ":");

            i = 0;
            while ( i < mTheList.Count )
            {
                buf.AppendLine ( mTheList [ i ].LogitToString ( aLevel, aIndent + "    ", "[" + i + "]:" ) );
                i++;
            }

            buf.AppendLine (aIndent + "    mUpperID=" + mUpperID
                 + ", mLowerID=" + mLowerID
                + ", mHeader='" + mHeader + "'" );
            buf.Append (aIndent + "End of ChildHoursList");
            return buf.ToString();
        }

        /// <summary>
        /// Same layout as LogitToString; only the per-item call differs.
        /// </summary>
        public string LogitLToString (NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            StringBuilder buf;
            int i;

            if ( !WithinLoggerLevel(aLevel) ) return "";

            buf = new StringBuilder ();
            buf.AppendLine ();
            buf.AppendLine (aIndent + aHeader
                + " ChildHoursList. CurIdx=" + mCurIdx 
                + ", item count=" + mTheList.Count + ":");

            i = 0;
            while ( i < mTheList.Count )
            {
                buf.AppendLine ( mTheList [ i ].LogitLToString ( aLevel, aIndent + "    ", "[" + i + "]:" ) );
                i++;
            }

            buf.AppendLine (aIndent + "    mUpperID=" + mUpperID
                 + ", mLowerID=" + mLowerID
                + ", mHeader='" + mHeader + "'" );
            buf.Append (aIndent + "End of ChildHoursList");
            return buf.ToString();
        }

        /// <summary>
        /// Serializes the public read-write properties, the item list included, into the UTF-8
        /// string writer. Any failure is logged and rethrown as an Exception whose message is
        /// ToXML, with the cause kept as InnerException.
        /// </summary>
        public string ToXML ()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer (typeof (ChildHoursList));
                using (var stringWriter = new Utf8StringWriter ())
                {
                    serializer.Serialize (stringWriter, this);
                    return stringWriter.ToString ();
                }
            }
            catch (Exception ex)
            {
                logger.Error ("ToXML: Exception '" + ex + "'");
                throw new Exception ("ToXML", ex);
            }
        }

        /// <summary>
        /// Returns a new object and never changes this one, so callers must use the result, as
        /// ReadFile does with Set. Null or empty input returns null without parsing.
        /// </summary>
        public ChildHoursList FromXML (String xml)
        {
            ChildHoursList obj = null;

            if ( (xml != null) && (xml.Length > 0) )
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer ( typeof (ChildHoursList) );
                    XmlReaderSettings settings = new XmlReaderSettings ();
                    // Prohibit makes the reader throw on any DOCTYPE, and with no resolver nothing
                    // outside the string is fetched; the resulting XmlException reaches the catch
                    // below and is rethrown wrapped.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    obj = (ChildHoursList)serializer.Deserialize ( XmlReader.Create ( new StringReader(xml), settings ) );
                }
                catch (Exception ex)
                {
                    logger.Error ("FromXML: Got exception '" + ex + "'");
                    throw new Exception ( "FromXML", ex );
                }
            }
            return obj;
        }

        /// <summary>
        /// Writes ToXML's text to fileName, creating or overwriting the file; StreamWriter encodes
        /// as UTF-8 without a byte-order mark. Exceptions, including those rethrown by ToXML, are
        /// logged at Info and reported as false.
        /// </summary>
        public bool WriteFile (String fileName)
        {
            try
            {
                using ( StreamWriter fs = new StreamWriter ( fileName ) )
                    fs.Write ( ToXML() );
            }
            catch (Exception ex)
            {
                logger.Info ( "WriteFile: Got exception '" + ex + "'" );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the whole file, parses it with FromXML and copies the result in with Set, so on
        /// success every field and item is replaced. An empty file gives a null result and Set
        /// throws, so it returns false; any failure before Set leaves this object unchanged.
        /// </summary>
        public bool ReadFile (String fileName)
        {
            try
            {
                String xmlString;
                using ( StreamReader reader = new StreamReader ( fileName ) )
                    xmlString = reader.ReadToEnd ();
                ChildHoursList newObj = FromXML (xmlString);
                // Set rebuilds each item, so this object does not share items with newObj.
                Set (newObj);
            }
            catch (Exception ex)
            {
                logger.Info ( "ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

    #region Testers

        /// <summary>
        /// Round-trips lists in memory and through an XML file in the current working directory,
        /// returning false at the first failed check or exception. The file testChildHours.xml is
        /// left behind.
        /// </summary>
        public static bool Tester ()
        {
            String fileName = "testChildHours.xml";
            ChildHoursItem aItem, item2, item3;
            ChildHoursList list1, list2;
            int listIdx;
            bool result;

            try
            {
                logger.Info ("");

                // build a list with one item
                String upperID = "2bcfa4a5-fc22-4960-9f1a-825d92ef44a8";
                String lowerID = "4ef95085-e005-45da-9448-61fbd69af1d8";
                // list1 starts with no items, CurIdx 2 and header bbb; after one AddItem its
                // current index is still past the end.
                list1 = new ChildHoursList (upperID, lowerID, new List <ChildHoursItem> (), 2, "bbb");
                String lowerValue = list1.LowerIDValue;

                aItem = ChildHoursItem.BuildSample ( lowerValue, 1 );
                list1.AddItem ( aItem );

                logger.Info ( "Tester:2: 1 item list string=[" + list1.ToString() + "]" );

                // build a second list
                list2 = new ChildHoursList (list1);

                // First sub-list gets 2nd new upper key; set it on all sub-items
                list2.LowerIDValue = Guid.NewGuid().ToString();
                // The copy constructor rebuilt the items, but they still carry list1's LowerID as
                // UpperID; the loop below relinks them to list2's new key. Items added afterwards
                // get it from AddItem.
                String list2LowerID = list2.LowerIDValue;
                foreach (ChildHoursItem item in list2)
                {
                    item.UpperIDValue = list2LowerID;
                }

                // add two more items to the 2nd list
                item2 = ChildHoursItem.BuildSample (list2LowerID, 2);
                // After the two adds list2 holds three items, all with UpperID equal to list2's
                // LowerID.
                list2.AddItem (item2);

                item3 = ChildHoursItem.BuildSample (list2LowerID, 3);
                list2.AddItem (item3);

                // dump the list
                list2.Logit ( NLog.LogLevel.Info, "", "Tester:3: List2:" );
            }
            catch (Exception ex)
            {
                logger.Error ( "Tester: Build list section got ex: " + ex );
                return false;
            }

            try
            {
                // dump the list
                list2.Logit ( NLog.LogLevel.Info, "", "Tester:4: created list:" );

                // test FindID
                listIdx = list2.FindUpperID ( "00000000-0000-0000-0000-000000000000" );
                // This search has to miss, because every item's UpperID is list2's freshly
                // generated LowerID; a hit counts as failure.
                if ( listIdx >= 0 )
                {
        			logger.Info ( "Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false" );
                    return false;
                }
                // Searching for the first item's own UpperID always finds index 0, so RemoveAt
                // below drops the first item and leaves two.
                listIdx = list2.FindUpperID ( list2 [0].UpperIDValue );
                if ( listIdx < 0 )
                {
        			logger.Info ( "Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false" );
                    return false;
                }

                // test RemoveAt
                result = list2.RemoveAt ( listIdx );
                if ( !result )
                {
                    logger.Info ("Tester:6: list2.RemoveAt(" + listIdx + ") failed, returning false");
                    return false;
                }

                // dump the list
                list2.LogitL ( NLog.LogLevel.Info, "", "Tester: After remove, list2:" );
            }
            catch (Exception ex)
            {
                logger.Error ( "Tester: Build list section got ex: " + ex );
                return false;
            }

            try
            {
                // test WriteFile
                result = list2.WriteFile ( fileName );
                if (!result)
                {
                    logger.Info ("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                // test ReadFile
                result = list1.ReadFile ( fileName );
                // ReadFile replaced list1's contents with what list2 wrote, so the dump below
                // shows two items and list2's keys rather than list1's.
                if (!result)
                {
                    logger.Info ("Tester:8: ReadFile("+fileName+") failed, returning false");
                    return false;
                }

                // dump the list
                list1.Logit ( NLog.LogLevel.Info, "", "Tester:9: Read "+ fileName + ":" );
            }
            catch (Exception ex)
            {
                logger.Error ( "Tester: Read/Write list section got ex: " + ex );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a three-item sample under aUpperID with a fresh LowerID. Values 1 to 3 go to
        /// ChildHoursItem.BuildSample unchanged and anything else becomes -1: BuildSample(id, 2)
        /// gives three items built with 2, BuildSample(id, 0) three built with -1. CurIdx 1 and
        /// header aaa come from the constructor.
        /// </summary>
        public static ChildHoursList BuildSample ( String aUpperID, int aValue )
        {
            ChildHoursItem aItem;
            ChildHoursList aList;

            // build the list, and give it its unique key
            aList = new ChildHoursList ("57c59cb3-4453-432d-9b76-2d535c27b64c", "fd7fc4f3-dcee-4730-b63e-e4dadb9ac707", new List <ChildHoursItem> (), 1, "aaa");

            // The constructor's fixed keys are replaced before any item is added, so each item is
            // built with and stamped by the new LowerID.
            aList.UpperIDValue = aUpperID;
            aList.LowerIDValue = Guid.NewGuid().ToString();

            // look for all initialized pieces (1..3)
            if ( (aValue == 1) || (aValue == 2) || (aValue == 3) )
            {
                // add three items to the list
                aItem = ChildHoursItem.BuildSample ( aList.LowerIDValue, aValue );
                aList.AddItem ( aItem );

                aItem = ChildHoursItem.BuildSample ( aList.LowerIDValue, aValue );
                aList.AddItem ( aItem );

                aItem = ChildHoursItem.BuildSample ( aList.LowerIDValue, aValue );
                aList.AddItem ( aItem );
            }
            else
            {
                // add three items to the list
                aItem = ChildHoursItem.BuildSample ( aList.LowerIDValue, -1 );
                aList.AddItem ( aItem );

                aItem = ChildHoursItem.BuildSample ( aList.LowerIDValue, -1 );
                aList.AddItem ( aItem );

                aItem = ChildHoursItem.BuildSample ( aList.LowerIDValue, -1 );
                aList.AddItem ( aItem );
            }

            return aList;
        }

        /// <summary>
        /// Asks each item to change its sample data and stops at the first item that reports false.
        /// The list's own fields stay the same, so UpdateRecordByLowerId still finds the same list
        /// row.
        /// </summary>
        public bool UpdateSample()
        {
			logger.Trace ( "UpdateSample:1:" );

            foreach ( ChildHoursItem aItem in mTheList )
            {
                if ( !aItem.UpdateSample() ) return false;
            }

            return true;
        }

    #endregion Testers

    #region BuildTables

        /// <summary>
        /// Shortest overload: no connection or transaction, and the IdLibrary defaults for
        /// database, user and password. Every overload ends in the six-argument version.
        /// </summary>
        public static TriResult CreateTable ( String aTableName )
        {
            return CreateTable ( aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD );
        }

        /// <summary>
        /// A null connection is rejected here; a valid one goes on with no transaction and the
        /// default database name and user.
        /// </summary>
        public static TriResult CreateTable ( String aTableName, SqlConnection aConnection )
        {
            if ( aConnection == null )
            {
                logger.Error ("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            return CreateTable ( aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        /// <summary>
        /// Both connection and transaction are required; each null case logs and returns FAIL
        /// without touching the database.
        /// </summary>
        public static TriResult CreateTable ( String aTableName, SqlConnection aConnection, SqlTransaction aTrans )
        {
            if ( aConnection == null )
            {
                logger.Error ("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null )
            {
                logger.Error ("CreateTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return CreateTable ( aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        public static TriResult CreateTable ( String aTableName, String aDbName, String aUserID, String aPassword )
        {
            return CreateTable ( aTableName, null, null, aDbName, aUserID, aPassword );
        }

        /// <summary>
        /// Creates the list table, then the item table under the fixed name ChildHoursItem whatever
        /// aTableName is. If the first CREATE fails the second is not attempted; otherwise the item
        /// table's result is returned, so SUCCESS means both tables were made. Exceptions become
        /// FAIL.
        /// </summary>
        public static TriResult CreateTable ( String aTableName, SqlConnection aConnection, 
                        SqlTransaction aTrans, string aDbName, string aUserID, string aPassword )
        {
            TriResult result;

            try
            {
                // Only the list's own fields are columns; items live in their own table, joined by
                // item UpperID equal to list LowerID. The NEWID() defaults apply only when an
                // INSERT omits the column, and InsertRecord always supplies both IDs.
                string command = "CREATE TABLE " + aTableName + "("
                    + "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), CurIdx int, Header varchar(255)"
                    + ")";

                result = RunSqlNonQuery ( command, aConnection, aTrans, aDbName, aUserID, aPassword );
                logger.Trace ("CreateTable: RunSql returned "+result.ToString());
                if ( result == TriResult.FAIL ) return result;

                result = ChildHoursItem.CreateTable ( "ChildHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword );
                if ( result == TriResult.FAIL ) return TriResult.FAIL;
                return result;
            }
            catch (Exception ex)
            {
                logger.Error ("CreateTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// Overload chain as for CreateTable, ending in the six-argument DropTable.
        /// </summary>
        public static TriResult DropTable ( String aTableName )
        {
            return DropTable ( aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD );
        }

        /// <summary>
        /// A null connection is rejected; otherwise the drop runs with no transaction.
        /// </summary>
        public static TriResult DropTable ( String aTableName, SqlConnection aConnection )
        {
            if ( aConnection == null )
            {
                logger.Error ("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DropTable ( aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        /// <summary>
        /// Both connection and transaction must be non-null, or FAIL is returned before any SQL
        /// runs.
        /// </summary>
        public static TriResult DropTable ( String aTableName, SqlConnection aConnection, SqlTransaction aTrans )
        {
            if ( aConnection == null )
            {
                logger.Error ("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null )
            {
                logger.Error ("DropTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DropTable ( aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        public static TriResult DropTable ( String aTableName, String aDbName, String aUserID, String aPassword )
        {
            return DropTable ( aTableName, null, null, aDbName, aUserID, aPassword );
        }

        /// <summary>
        /// Drops the list table, then the ChildHoursItem table; a failed first drop skips the
        /// second. Dropping the item table removes its rows with it, so no item delete is needed
        /// first.
        /// </summary>
        public static TriResult DropTable ( String aTableName, SqlConnection aConnection, 
                        SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                TriResult result;
                // The dbo prefix is added here, so aTableName must be unqualified, whereas
                // CreateTable uses the name as given.
                string command = "DROP TABLE dbo." + aTableName;

                result = RunSqlNonQuery ( command, aConnection, aTrans, aDbName, aUserID, aPassword );
                logger.Trace ("DropTable: RunSql returned "+result.ToString());
                if ( result == TriResult.FAIL ) return result;

                result = ChildHoursItem.DropTable ( "ChildHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword );
                if ( result == TriResult.FAIL ) return TriResult.FAIL;
                return result;
            }
            catch (Exception ex)
            {
                logger.Error ("DropTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

    #endregion Create/DropTable methods

    #region SQLquery methods

        // double single quotes so a value can be placed inside a SQL string literal
        private static string SqlQuote ( String aValue )
        {
            // Null becomes an empty string, so a null header is stored as ''. For example O'Neil
            // becomes O''Neil, which SQL reads back as O'Neil.
            if ( aValue == null ) return "";
            return aValue.Replace ( "'", "''" );
        }

        /// <summary>
        /// Overload chain as for CreateTable: missing arguments take the IdLibrary defaults, and
        /// the null checks run before the full version.
        /// </summary>
        public TriResult InsertRecord ( string aTableName )
        {
            return InsertRecord ( aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD );
        }

        public TriResult InsertRecord ( string aTableName, SqlConnection aConnection )
        {
            if ( aConnection == null )
            {
                logger.Error ("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord ( aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        public TriResult InsertRecord ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans )
        {
            if ( aConnection == null )
            {
                logger.Error ("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null )
            {
                logger.Error ("InsertRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord ( aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        public TriResult InsertRecord ( string aTableName, string aDbName, string aUserID, string aPassword )
        {
            return InsertRecord ( aTableName, null, null, aDbName, aUserID, aPassword );
        }

        /// <summary>
        /// Inserts the list row, then one row per item into ChildHoursItem through each item's own
        /// InsertRecord, all on the same connection and transaction. The first failing item stops
        /// the loop with FAIL, leaving earlier rows written unless the caller rolls back. With no
        /// items the list insert's result is returned.
        /// </summary>
        public TriResult InsertRecord ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword )
        {
            try
            {
                TriResult result;
                // IDs and header go in as quoted strings that SQL Server converts to
                // UNIQUEIDENTIFIER and varchar; CurIdx is appended as a bare number, so -1 gives
                // the text -1.
                string command = "INSERT INTO " + aTableName + " ("
                    + "UpperID, LowerID, CurIdx, Header"
                    + ") Values ("
                    + "'" + SqlQuote(mUpperID) + "', '" + SqlQuote(mLowerID) + "', " + mCurIdx + ", '" + SqlQuote(mHeader) + "'"
                    + ");";

                result = RunSqlNonQuery ( command, aConnection, aTrans, aDbName, aUserID, aPassword );
                logger.Info ("InsertRecord:2: RunSqlNonQuery returned "+ result.ToString());
                if ( result == TriResult.FAIL )
                {
                    logger.Error ("InsertRecord: SQL INSERT command failed");
                    return TriResult.FAIL;
                }

                foreach (ChildHoursItem item in mTheList)
                {
                    result = item.InsertRecord("ChildHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword);
                    if (result == TriResult.FAIL)
                    {
                        item.Logit (NLog.LogLevel.Error, "", "item.InsertRecord: Failed to insert:");
                        return TriResult.FAIL;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Error ("InsertRecord: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// Overload chain as for InsertRecord; all overloads end in the six-argument version.
        /// </summary>
        public TriResult UpdateRecordByLowerId ( string aTableName )
        {
            return UpdateRecordByLowerId ( aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD );
        }

        public TriResult UpdateRecordByLowerId ( string aTableName, SqlConnection aConnection )
        {
            if ( aConnection == null )
            {
                logger.Error ("UpdateRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId ( aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        public TriResult UpdateRecordByLowerId ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans )
        {
            if ( aConnection == null )
            {
                logger.Error ("UpdateRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null )
            {
                logger.Error ("UpdateRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId ( aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD" );
        }

        public TriResult UpdateRecordByLowerId ( string aTableName, string aDbName, string aUserID, string aPassword )
        {
            return UpdateRecordByLowerId ( aTableName, null, null, aDbName, aUserID, aPassword );
        }

        /// <summary>
        /// Rewrites the row whose LowerID equals this object's LowerID, then calls each item's
        /// UpdateRecordByLowerId on the same transaction. LowerID is both the key and a SET column,
        /// so it cannot be changed through this method: a new mLowerID targets a different row. The
        /// result is the last item's, or the UPDATE's when there are no items.
        /// </summary>
        public TriResult UpdateRecordByLowerId ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword )
        {
            try
            {
                TriResult result;

                string command = "UPDATE " + aTableName + " SET "
                    + "UpperID = '" + SqlQuote(mUpperID) + "', LowerID = '" + SqlQuote(mLowerID) + "', CurIdx = " + mCurIdx 
                                + ", Header = '" + SqlQuote(mHeader) + "'"
                    + " WHERE LowerID ="
                    + "'" + SqlQuote(mLowerID) + "'"
                    + ";";

                result = RunSqlNonQuery ( command, aConnection, aTrans, aDbName, aUserID, aPassword );
                logger.Info ("UpdateRecordByLowerId:2: RunSqlNonQuery returned "+ result.ToString());
                if ( result == TriResult.FAIL )
                {
                    logger.Error ("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return TriResult.FAIL;
                }

                foreach (ChildHoursItem item in mTheList)
                {
                    result = item.UpdateRecordByLowerId ( "ChildHoursItem", aConnection, aTrans, aDbName, aUserID, aPassword );
                    if ( result == TriResult.FAIL )
                    {
                        item.Logit (NLog.LogLevel.Error, "", "item.UpdateRecordByLowerId: Failed to insert:");
                        return TriResult.FAIL;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Error ("UpdateRecordByLowerId: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// Every DeleteRecordByLowerId overload builds a LowerID clause from this object's key and
        /// hands it to the matching DeleteRecordByWhere, so the object's items are deleted along
        /// with its row.
        /// </summary>
        public TriResult DeleteRecordByLowerId ( string aTableName )
        {
            return DeleteRecordByWhere ( aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, "LowerID = '"+SqlQuote(mLowerID)+"'" );
        }

        public TriResult DeleteRecordByLowerId ( string aTableName, SqlConnection aConnection )
        {
            if ( aConnection == null )
            {
                logger.Error ("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere ( aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD", "LowerID = '"+SqlQuote(mLowerID)+"'" );
        }

        public TriResult DeleteRecordByLowerId ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans )
        {
            if ( aConnection == null )
            {
                logger.Error ("DeleteRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null )
            {
                logger.Error ("DeleteRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere ( aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD", "LowerID = '"+SqlQuote(mLowerID)+"'" );
        }

        public TriResult DeleteRecordByLowerId ( string aTableName, string aDbName, string aUserID, string aPassword )
        {
            return DeleteRecordByWhere ( aTableName, null, null, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'" );
        }

        public TriResult DeleteRecordByLowerId ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword )
        {
            return DeleteRecordByWhere ( aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlQuote(mLowerID) + "'" );
        }

        /// <summary>
        /// aWhereClause goes into the SQL exactly as given and must use columns of aTableName, so
        /// quoting any values in it is the caller's job.
        /// </summary>
        public TriResult DeleteRecordByWhere ( string aTableName, string aWhereClause )
        {
            return DeleteRecordByWhere ( aTableName, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD, aWhereClause );
        }

        public TriResult DeleteRecordByWhere ( string aTableName, SqlConnection aConnection, string aWhereClause )
        {
            if ( aConnection == null )
            {
                logger.Error ("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere ( aTableName, aConnection, null, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD", aWhereClause );
        }

        public TriResult DeleteRecordByWhere ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aWhereClause )
        {
            if ( aConnection == null )
            {
                logger.Error ("DeleteRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            if ( aTrans == null )
            {
                logger.Error ("DeleteRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere ( aTableName, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, "YOUR_DB_PASSWORD", aWhereClause );
        }

        public TriResult DeleteRecordByWhere ( string aTableName, string aDbName, string aUserID, string aPassword, string aWhereClause )
        {
            return DeleteRecordByWhere ( aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause );
        }

        /// <summary>
        /// Deletes items first, then list rows. The order matters: the item delete finds its
        /// parents through a subquery on the list table, which would match nothing once the list
        /// rows were gone. A failed item delete stops before any list row is removed.
        /// </summary>
        public TriResult DeleteRecordByWhere ( string aTableName, SqlConnection aConnection, SqlTransaction aTrans, 
                string aDbName, string aUserID, string aPassword, string aWhereClause )
        {
            try
            {
                TriResult result;
                string command;

                // the items of the rows that the where clause matches
                result = RunSqlNonQuery ( "DELETE FROM ChildHoursItem WHERE UpperID IN (SELECT LowerID FROM " + aTableName + " WHERE " + aWhereClause + ");", aConnection, aTrans, aDbName, aUserID, aPassword );
                if (result == TriResult.FAIL)
                {
                    logger.Error ("DeleteRecordByWhere: Failed to delete the items");
                    return TriResult.FAIL;
                }

                // The same clause now removes the matched list rows themselves.
                command = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

                result = RunSqlNonQuery ( command, aConnection, aTrans, aDbName, aUserID, aPassword );
                if ( result == TriResult.FAIL )
                {
                    logger.Error ("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return TriResult.FAIL;
                }
                logger.Trace ("DeleteRecordByWhere: RunSql returned "+result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                logger.Error ("DeleteRecordByWhere: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        /*
            SqlOpen - run a query on a specified table to extract a 
            specific record.
            aTableName   = name of the table to query
            aConnection  = the SqlConnection to use
            aWhereClause  = WHERE clause to use to search for a record
        */

        public SqlDataReader SqlOpen ( string aTableName, SqlConnection aConnection, string aWhereClause )
        {
            // Returns an open reader positioned before the first row, and the caller must close
            // it, as SqlSelectByWhere does. The command gets no transaction, so if a local
            // transaction is pending on aConnection ExecuteReader throws; that is logged and
            // turned into null.
            SqlDataReader myReader = null;
            try
            {
                // This column order fixes the ordinals SqlRead uses: 0 UpperID, 1 LowerID, 2
                // CurIdx, 3 Header.
                string command = "SELECT "
                    + "UpperID, LowerID, CurIdx, Header"
                    + " FROM " + aTableName + " WHERE " + aWhereClause + ";";
                logger.Trace ("SqlOpen: command=[" + command + "]");

                // use SqlCommand object with select command string and SqlConnection
                SqlCommand myCommand = new SqlCommand ( command, aConnection );

                // execute the command and return a SqlDataReader
                myReader = myCommand.ExecuteReader ();
                return myReader;
            }
            catch (Exception ex)
            {
                logger.Error ("SqlOpen: Got ex: " + ex);

                if ( (myReader != null) && (!myReader.IsClosed) ) myReader.Close ();
                return null;
            }
        }

        // Call SqlRead after SqlOpen returns a reader, to check whether more rows are available
        public TriResult SqlRead ( SqlDataReader myReader )
        {
            // Advances the reader one row and, on success, replaces every field of this object.
            // NOTFOUND means the reader is exhausted. A NULL in CurIdx or Header makes GetInt32 or
            // GetString throw, so the row reads as FAIL and the reader is closed.
            bool readResult;

            try
            {
                // read the data from one row of the query result
                readResult = myReader.Read ();

                // if readResult == false, no more rows are available to read
                if ( !readResult ) return TriResult.NOTFOUND;

                // records are present, save contents of first record
                mUpperID = myReader.GetGuid ( 0 ).ToString ();
                mLowerID = myReader.GetGuid ( 1 ).ToString ();
                // The list is emptied, not loaded; SqlSelectSubrecords fills it afterwards and
                // only appends, so without this reset a reload would stack items onto an earlier
                // load.
                mTheList = new List <ChildHoursItem>();
                mCurIdx = myReader.GetInt32 ( 2 );
                mHeader = myReader.GetString ( 3 );

                return TriResult.SUCCESS;
            }
            catch (Exception ex)
            {
                logger.Error ("SqlRead: Got ex: " + ex);

                if ( (myReader != null) && (!myReader.IsClosed) ) myReader.Close ();
                return TriResult.FAIL;
            }
        }

        /*
            SqlSelectByLowerId() - get exactly one ChildHoursList record by LowerID
            aTableName   = name of the table to query
            aConnection  = the SqlConnection to use
        */

        public TriResult SqlSelectByLowerId ( string aTableName, SqlConnection aConnection )
        {
            // Reloads this object by its current LowerID; every field, LowerID included, is
            // overwritten from the row found.
            string whereClause = "LowerID = '" + SqlQuote(mLowerID) + "'";
            return SqlSelectByWhere ( aTableName, aConnection, whereClause );
        }

        /*
            SqlSelectByWhere() - get exactly one ChildHoursList record according to where clause
            aTableName   = name of the table to query
            aConnection  = the SqlConnection to use
            aWhereClause  = the where clause to find the desired record
        */

        public TriResult SqlSelectByWhere ( string aTableName, SqlConnection aConnection, string aWhereClause )
        {
            // Loads only the first matching row. Further matches are ignored, and with no ORDER BY
            // which row comes first is up to SQL Server.
            SqlDataReader myReader = null;
            TriResult readResult;

            try
            {
                logger.Trace ("SqlSelectByWhere:1: aTableName='" + aTableName + "', aWhereClause='" + aWhereClause + "'");

                // open db, get SqlReader to first row found
                myReader = SqlOpen ( aTableName, aConnection, aWhereClause );
                if ( myReader == null ) return TriResult.FAIL;

                // load columns of DB row into Column Data
                readResult = SqlRead ( myReader );
                // The reader is closed before items are loaded because a SqlConnection without
                // multiple active result sets allows one open reader at a time, and
                // SqlSelectSubrecords opens another.
                logger.Trace ("SqlSelectByWhere:2: SqlRead returned "+readResult.ToString());

                // we are only to read the first record, close reader if not already closed
                if ( (myReader != null) && (!myReader.IsClosed) ) myReader.Close ();

                // if return is not success, return its value
                if ( readResult != TriResult.SUCCESS ) return readResult;

                // query for sub-records of the ChildHoursList.
                return SqlSelectSubrecords ( aConnection );
            }
            catch (Exception ex)
            {
                logger.Error ("SqlSelectByWhere: Got ex: " + ex);

                // if reader is still open then close reader
                if ( (myReader != null) && (!myReader.IsClosed) ) myReader.Close ();
                return TriResult.FAIL;
            }
        }

        /// <summary>
        /// Appends every ChildHoursItem whose UpperID equals this LowerID, then has each loaded
        /// item load its own sub-records. Zero matching rows is SUCCESS, so a list with no items
        /// still loads. Called on its own after a load, it adds duplicates, since it never clears
        /// the list.
        /// </summary>
        public TriResult SqlSelectSubrecords ( SqlConnection aConnection )
        {
            SqlDataReader myReader = null;
            TriResult readResult = TriResult.SUCCESS;

            try
            {
                // query the table to find candidate record(s)
                string whereClause = "UpperID = '" + SqlQuote(mLowerID) + "'";
                // The child key is this list's LowerID matched against the item table's UpperID,
                // the same link AddItem sets in memory.
                logger.Trace ("SqlSelectSubrecords:1: whereClause='" + whereClause + "'");

                // create an object to hold the query result. Then open db, open SqlReader.
                ChildHoursItem obj = new ChildHoursItem();
                myReader = obj.SqlOpen ( "ChildHoursItem", aConnection, whereClause );
                if ( myReader == null )
                {
                    logger.Info ("SqlSelectSubrecords: SqlOpen(ChildHoursItem) failed");
                    return TriResult.FAIL;
                }

                // while there are records, load columns of DB row into list member
                while ( true )
                {
                    readResult = obj.SqlRead ( myReader );
                    if ( readResult == TriResult.FAIL )
                    {
                        logger.Info ("SqlSelectSubrecords: SqlRead() failed");

                        // stop trying to read. close reader if not already closed
                        if ( (myReader != null) && (!myReader.IsClosed) ) myReader.Close ();
                        return TriResult.FAIL;
                    }

                    // Here NOTFOUND is the normal end of data and becomes SUCCESS, unlike in
                    // SqlSelectByWhere, where it means the list row is missing.
                    if ( readResult == TriResult.NOTFOUND )
                    {
                        // die when there are no more records; a record with none is still found.
                        readResult = TriResult.SUCCESS;
                        break;
                    }

                    // add returned object to list
                    mTheList.Add ( new ChildHoursItem ( obj ) );
                    readResult = TriResult.SUCCESS;
                }

                // we are down reading, close reader if not already closed
                if ( (myReader != null) && (!myReader.IsClosed) ) myReader.Close ();

                // query for any ChildHoursItem.
                foreach (ChildHoursItem item in mTheList)
                {
                    // Runs only after the item reader is closed, for the same one-open-reader
                    // reason as in SqlSelectByWhere. The first failing item returns FAIL, leaving
                    // the items already loaded in place.
                    if ( item.SqlSelectSubrecords ( aConnection ) == TriResult.FAIL ) return TriResult.FAIL;
                }

                // if return is not success, return its value
                return readResult;
            }
            catch (Exception ex)
            {
                logger.Error ("SqlSelectSubrecords: Got ex: " + ex);

                return TriResult.FAIL;
            }
        }

    #endregion SqlQuery methods

    #region Testers

        /*
            a. open database aDbName with the given user and password
            b. initial drop of table ChildHoursList, ignore whether report found or not
            c. create each table
            d. InsertRecord() for each sample record; test that return code is SUCCESS
            e. SqlSelectByWhere() to get the objects
        */
        public static bool TestDatabase ( Boolean aDeleteAtEnd, string aDbName, string aUserID, string aPassword )
        {
            // Runs drop, create, insert, read, update, read, then optionally delete and drop, each
            // write phase in its own transaction committed before the next read, since SqlOpen
            // attaches no transaction. Any failure rolls back an open transaction, closes the
            // connection and returns false.
            TriResult result;
            SqlConnection myConnection;
            SqlTransaction myTrans = null;
            ChildHoursList sampleList, readInList;
            string whereClause;
            // The sample's UpperID; every read below finds the list row by this key rather than by
            // LowerID.
            string upperID = Guid.NewGuid().ToString();

            logger.Info ("");
            logger.Info ("TestDatabase:1: upperID=" + upperID);

            // build test data
            try
            {
                sampleList = ChildHoursList.BuildSample ( upperID, 1 );
                sampleList.Logit ( NLog.LogLevel.Info, "", "TestDatabase: Sample list:" );
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabase: Build sample list test got ex: " + ex );
                return false;
            }

            // *** Test Db -- open connection ***
            logger.Info ("TestDatabase:2: Testing OpenDb");

            try
            {
                myConnection = OpenDbConnection ( null, aDbName, aUserID, aPassword );
                if ( myConnection == null )
                {
                    logger.Error ("TestDatabase: Can't open connection to database '"+aDbName+"'");
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabase: Open test got ex: " + ex );
                return false;
            }

            // *** Test Db -- Drop ***
            logger.Info ("TestDatabase:3: Testing initial DropTable");

            try
            {
                // The initial drop result is only logged, never fatal, so a run that starts with
                // no tables goes on; the transaction is committed either way.
                myTrans = myConnection.BeginTransaction ();
                result = DropTable ( "ChildHoursList", myConnection, myTrans );
                if ( AnyIdError(result) )
                {
                    logger.Info ("TestDatabase: Initial drop of 'ChildHoursList' returned " + result.ToString() + ", ignore");
                }
                else
                {
                    logger.Info ("TestDatabase: Initial drop of 'ChildHoursList' returned " + result.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabase: DropTable test got ex: " + ex );
                if ( myTrans != null )
                {
                    myTrans.Rollback ();
                    myTrans = null;
                }
                myConnection.Close ();
                return false;
            }
            myTrans.Commit ();
            myTrans = null;

            // *** Test Db -- Create ***
            logger.Info ("TestDatabase:4: Testing CreateTable");

            try
            {
                myTrans = myConnection.BeginTransaction ();
                // Creating inside a transaction means a failed item table rolls back the list
                // table as well.
                result = CreateTable ( "ChildHoursList", myConnection, myTrans );
                if ( AnyIdError(result) )
                {
                    logger.Info ("TestDatabase: Create of 'ChildHoursList' failed (Cnt=" + result.ToString() + ")");
                    if ( myTrans != null )
                    {
                        myTrans.Rollback ();
                        myTrans = null;
                    }
                    myConnection.Close ();
                    return false;
                }
                logger.Info ("TestDatabase: Create of 'ChildHoursList' success");
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabase: CreateTable test got ex: " + ex );
                if ( myTrans != null )
                {
                    myTrans.Rollback ();
                    myTrans = null;
                }
                myConnection.Close ();
                return false;
            }
            myTrans.Commit ();
            myTrans = null;

            // *** Test Db -- Insert ***
            logger.Info ("TestDatabase:5: Testing InsertRecord");

            try
            {
                // The list row and its three items share one transaction, so a failed item insert
                // is rolled back together with the list row.
                myTrans = myConnection.BeginTransaction ();
                result = sampleList.InsertRecord ( "ChildHoursList", myConnection, myTrans );
                if ( AnyIdError(result) )
                {
                    logger.Info ("TestDatabase: Insert of " + sampleList.GetCount() + " recs failed (Rslt=" + result.ToString()+")");
                    if ( myTrans != null )
                    {
                        myTrans.Rollback ();
                        myTrans = null;
                    }
                    myConnection.Close ();
                    return false;
                }
                myTrans.Commit ();
                myTrans = null;

                // search for ChildHoursList
                readInList = new ChildHoursList ();
                // Selecting by UpperID works because BuildSample gave the list this key; the
                // read-back object then holds the list row and the items loaded by
                // SqlSelectSubrecords.
                whereClause = "UpperID = '" + upperID + "'";
                result = readInList.SqlSelectByWhere ( "ChildHoursList", myConnection, whereClause );
                if ( result != TriResult.SUCCESS )
                {
                    logger.Info ("TestDatabase:5.4: Failed to get " + sampleList.GetCount() + " records from db, rslt=" + result.ToString()+".");
                    // close the connection
                    myConnection.Close ();
                    return false;
                }

                readInList.Logit ( NLog.LogLevel.Info, "", "TestDatabase: After insert" );
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabase: InsertRecord test got ex: " + ex );
                if ( myTrans != null )
                {
                    myTrans.Rollback ();
                    myTrans = null;
                }
                myConnection.Close ();
                return false;
            }

            // *** Test Db -- UpdateRecordByLowerId ***
            logger.Info ("TestDatabase:6: Testing UpdateRecordbyLowerId");

            try
            {
                // modify key data in the sample items
                if ( !sampleList.UpdateSample () )
                {
                    logger.Info ("TestDatabase: Update Sample for 'ChildHoursList' failed ");
                    myConnection.Close ();
                    return false;
                }

                myTrans = myConnection.BeginTransaction ();
                result = sampleList.UpdateRecordByLowerId ( "ChildHoursList", myConnection, myTrans );
                if ( result != TriResult.SUCCESS )
                {
                    logger.Info ("TestDatabase: Update of " + sampleList.GetCount() + " recs failed (Cnt=" + result.ToString()+")");
                    if ( myTrans != null )
                    {
                        myTrans.Rollback ();
                        myTrans = null;
                    }
                    myConnection.Close ();
                    return false;
                }
                sampleList.Logit ( NLog.LogLevel.Info, "", "TestDatabase: After update sample:" );
                myTrans.Commit ();

                // search for updated list
                myTrans = null;
                readInList = new ChildHoursList ();
                whereClause = "UpperID = '" + upperID + "'";
                result = readInList.SqlSelectByWhere ( "ChildHoursList", myConnection, whereClause );
                if ( result != TriResult.SUCCESS )
                {
                    logger.Info ("TestDatabase:6.4: Failed to get " + sampleList.GetCount() + " records from db, readResult=" + result.ToString()+".");
                    // close the connection
                    myConnection.Close ();
                    return false;
                }
                readInList.Logit ( NLog.LogLevel.Info, "", "TestDatabase: After update:" );
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabase: UpdateRecord test got ex: " + ex );
                if ( myTrans != null )
                {
                    myTrans.Rollback ();
                    myTrans = null;
                }
                myConnection.Close ();
                return false;
            }

            // *** Test Db -- DeleteRecordByLowerId ***
            if ( aDeleteAtEnd )
            {
                // Skipped when aDeleteAtEnd is false, which leaves both tables and the test rows
                // in the database.
                if ( !TestDatabaseFinalRecordDelete ( upperID, myConnection, sampleList, whereClause ) )
                {
                    logger.Info ("TestDatabase: TestDatabaseFinalTableDelete() failed");
                    myConnection.Close ();
                    return false;
                }

                if ( !TestDatabaseDropTable ( myConnection ) )
                {
                    logger.Info ("TestDatabase: TestDatabaseDropTable(ChildHoursItem) failed");
                    myConnection.Close ();
                    return false;
                }
            }

            // *** close the connection ***
            logger.Info ("TestDatabase: tests completed successfully");
            myConnection.Close ();

            return true;
        }

        /// <summary>
        /// Deletes the sample by its LowerID, which removes its items first, then checks that a
        /// select by aUpperID returns NOTFOUND; SUCCESS or FAIL both count as failure. The caller
        /// keeps the connection and closes it.
        /// </summary>
        public static bool TestDatabaseFinalRecordDelete ( String aUpperID, SqlConnection myConnection, 
                            ChildHoursList sampleList, string whereClause )
        {
            TriResult result;
            ChildHoursList readInList;
            SqlTransaction myTrans = null;

            logger.Info ("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByLowerId");

            try
            {
                myTrans = myConnection.BeginTransaction ();
                result = sampleList.DeleteRecordByLowerId ( "ChildHoursList", myConnection, myTrans );
                if ( result != TriResult.SUCCESS )
                {
                    logger.Info ("TestDatabaseFinalRecordDelete: Delete of " + sampleList.GetCount() + " recs failed (Cnt=" + result.ToString()+")");
                    if ( myTrans != null )
                    {
                        myTrans.Rollback ();
                        myTrans = null;
                    }
                    return false;
                }
                myTrans.Commit ();

                // search for deleted list
                myTrans = null;
                readInList = new ChildHoursList ();
                whereClause = "UpperID = '" + aUpperID + "'";
                result = readInList.SqlSelectByWhere ( "ChildHoursList", myConnection, whereClause );
                // NOTFOUND comes straight from SqlRead on an empty reader and is passed on by
                // SqlSelectByWhere.
                if ( result != TriResult.NOTFOUND )
                {
                    logger.Info ("TestDatabaseFinalRecordDelete:4: Failed to delete " + sampleList.GetCount() + " records from db.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error ("TestDatabaseFinalRecordDelete: DeleteRecordByLowerId test got ex: " + ex);
                if ( myTrans != null )
                {
                    myTrans.Rollback ();
                    myTrans = null;
                }
                return false;
            }
        }

        /// <summary>
        /// Unlike the initial drop, this one must return exactly SUCCESS; it removes both the list
        /// table and the item table in one transaction.
        /// </summary>
        public static bool TestDatabaseDropTable ( SqlConnection myConnection )
        {
            TriResult result;
            SqlTransaction myTrans = null;

            // final test of delete
            logger.Info ("TestDatabaseDrop:1: Testing final DropTable");

            try
            {
                myTrans = myConnection.BeginTransaction ();
                result = DropTable ( "ChildHoursList", myConnection, myTrans );
                if ( result != TriResult.SUCCESS )
                {
                    logger.Info ("TestDatabaseDrop: Final drop of 'ChildHoursList' returned " + result.ToString()+", returning false");
                    if ( myTrans != null )
                    {
                        myTrans.Rollback ();
                        myTrans = null;
                    }
                    return false;
                }

                logger.Info ("TestDatabaseDrop: test completed successfully");
                myTrans.Commit ();
                myTrans = null;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error ( "TestDatabaseDrop: got ex: " + ex );
                if ( myTrans != null )
                {
                    myTrans.Rollback ();
                    myTrans = null;
                }
                return false;
            }
        }

    #endregion Testers


    }
}
