/*
 * Holds one record of three identifier strings and five weekday hour counts, and moves it between
 * memory, log text, XML files and a SQL Server table. Constructors, Reset and Set fill the fields.
 * ToXML and FromXML sit underneath WriteFile and ReadFile. The SQL writers build statement text
 * from the fields and hand it to IdLibrary.RunSqlNonQuery, while a read runs SqlSelectByWhere,
 * then SqlOpen, then SqlRead, then SqlSelectSubrecords on one connection. Create, drop, insert,
 * update and delete each come as an overload family whose short forms check arguments or fill
 * IdLibrary defaults before delegating to the fullest form. Tester and TestDatabase run these
 * paths in order, the latter against a real table named ChildHoursItem.
 */
#pragma warning disable 1591

using NLog;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ChildCare
{
    using TriResult = IdLibrary.TriResult;

    /// <summary>
    /// The Serializable attribute marks the class for runtime serialization. XmlSerializer, used by
    /// ToXML and FromXML, relies instead on the public parameterless constructor and on the public
    /// read/write properties, which become the XML element names.
    /// </summary>
    [Serializable()]
    public class ChildHoursItem
    {
        //--------------------------------------BEGIN EDIT ZONE----------------------------------------
        public static string CLASS_NAME = typeof(ChildHoursItem).ToString();

        /// <summary>
        /// One NLog logger is shared by every instance and by the static table and test helpers, so
        /// all of their output goes under this class's logger name.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every ID is held as text rather than as a Guid. SqlRead fills it from a UNIQUEIDENTIFIER
        /// column through Guid.ToString, and the SQL writers put it back inside quotes, so the text
        /// must parse as a GUID when it reaches the database.
        /// </summary>
        private string mUpperID;
        /// <summary>
        /// Each property is a plain pass-through to its field. XmlSerializer writes these property
        /// names as elements, so renaming a property changes the XML layout and stops older files
        /// from reading back into the renamed member.
        /// </summary>
        public string UpperIDValue { get { return mUpperID; } set { mUpperID = value; } }

        private string mLowerID;
        public string LowerIDValue { get { return mLowerID; } set { mLowerID = value; } }

        private string mRequestID;
        public string RequestIDValue { get { return mRequestID; } set { mRequestID = value; } }

        /// <summary>
        /// Hours are plain ints with no range check. They map to the int columns created by
        /// CreateTable and are written into SQL as decimal text, so -1 becomes the literal -1.
        /// </summary>
        private int mMondayHours;
        public int MondayHoursValue { get { return mMondayHours; } set { mMondayHours = value; } }

        private int mTuesdayHours;
        public int TuesdayHoursValue { get { return mTuesdayHours; } set { mTuesdayHours = value; } }

        private int mWednesdayHours;
        public int WednesdayHoursValue { get { return mWednesdayHours; } set { mWednesdayHours = value; } }

        private int mThursdayHours;
        public int ThursdayHoursValue { get { return mThursdayHours; } set { mThursdayHours = value; } }

        private int mFridayHours;
        public int FridayHoursValue { get { return mFridayHours; } set { mFridayHours = value; } }

        //---------------------------------------END EDIT ZONE-----------------------------------------

        public ChildHoursItem()
        {
            // Reset gives every field a defined starting value. XmlSerializer also calls this
            // constructor before it copies the element values in, so elements missing from the XML
            // keep these defaults.
            Reset();
        }

        public ChildHoursItem(string aUpperID, string aLowerID, string aRequestID, int aMondayHours, int aTuesdayHours, int aWednesdayHours, int aThursdayHours, int aFridayHours)
        {
            // The field-by-field constructor only forwards to Set. No value is checked, so null
            // IDs or negative hours are stored as given.
            Set(aUpperID, aLowerID, aRequestID, aMondayHours, aTuesdayHours, aWednesdayHours, aThursdayHours, aFridayHours);
        }

        public ChildHoursItem(ChildHoursItem aItem)
        {
            // The copy constructor forwards to Set(ChildHoursItem). A null argument throws
            // NullReferenceException on the first field read, and the copy shares only ints and
            // immutable strings, so later changes to either item do not reach the other.
            Set(aItem);
        }

        // Reset values
        public void Reset()
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            mUpperID = "00000000-0000-0000-0000-000000000000";
            // All three IDs get the same fixed GUID-format text. BuildSample's fallback branch
            // builds an item with these same values.
            mLowerID = "00000000-0000-0000-0000-000000000000";
            mRequestID = "00000000-0000-0000-0000-000000000000";
            // Each hour count starts at -1, matching BuildSample's fallback item. Any code that
            // treats -1 specially must keep the two places in agreement.
            mMondayHours = -1;
            mTuesdayHours = -1;
            mWednesdayHours = -1;
            mThursdayHours = -1;
            mFridayHours = -1;
            //---------------------------------------END EDIT ZONE-----------------------------------------
        }

        // Set passed-in values
        public void Set(string aUpperID, string aLowerID, string aRequestID, int aMondayHours, int aTuesdayHours, int aWednesdayHours, int aThursdayHours, int aFridayHours)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            mUpperID = aUpperID;
            // Values are stored without validation. A null ID later passes through SqlEscape as
            // null, and string concatenation turns that null into nothing, so the SQL receives ''
            // for that column.
            mLowerID = aLowerID;
            mRequestID = aRequestID;
            mMondayHours = aMondayHours;
            mTuesdayHours = aTuesdayHours;
            mWednesdayHours = aWednesdayHours;
            mThursdayHours = aThursdayHours;
            mFridayHours = aFridayHours;
            //---------------------------------------END EDIT ZONE-----------------------------------------
        }

        // Set passed-in values from item
        public void Set(ChildHoursItem aFrom)
        {
            // Set can read another instance's private fields because C# access is per class. If
            // aFrom is null, this first read throws before any field of this item changes, and
            // ReadFile relies on that when FromXML returns null.
            mUpperID = aFrom.mUpperID;
            mLowerID = aFrom.mLowerID;
            mRequestID = aFrom.mRequestID;
            mMondayHours = aFrom.mMondayHours;
            mTuesdayHours = aFrom.mTuesdayHours;
            mWednesdayHours = aFrom.mWednesdayHours;
            mThursdayHours = aFrom.mThursdayHours;
            mFridayHours = aFrom.mFridayHours;
        }

        // Utility to convert null to 'null'
        public static string ToStringP(ChildHoursItem aValue)
        {
            // The check lets callers log an item reference that may be null without guarding it
            // themselves. A null yields the four-letter text null, and anything else yields the
            // ToString output.
            if (aValue == null) return "null";
            else return aValue.ToString();
        }

        // Utility to double single quotes for use inside a SQL string literal
        private static string SqlEscape(string aValue)
        {
            // A null value stays null here. The SQL builders then concatenate it as an empty
            // string.
            if (aValue == null) return null;
            // Doubling each single quote keeps an embedded quote inside the quoted SQL literal.
            // For example, ab'c becomes ab''c, which SQL Server reads back as ab'c.
            return aValue.Replace("'", "''");
        }

        // Standard ToString method
        public override string ToString()
        {
            // Produces one comma-separated line of field=value pairs in declaration order,
            // labelled with the private field names rather than the property names.
            return "mUpperID=" + mUpperID +
                ", mLowerID=" + mLowerID +
                ", mRequestID=" + mRequestID +
                ", mMondayHours=" + mMondayHours +
                ", mTuesdayHours=" + mTuesdayHours +
                ", mWednesdayHours=" + mWednesdayHours +
                ", mThursdayHours=" + mThursdayHours +
                ", mFridayHours=" + mFridayHours;
        }

        // Handy utility to log an item with level and header
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            // The text comes from LogitToString, which returns an empty string without doing any
            // formatting work when aLevel is outside the logger's current level.
            logger.Log(aLevel, LogitToString(aLevel, aIndent, aHeader));
        }

        // Handy utility to log a long item with level and header
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Same as Logit but uses the shorter LogitLToString layout.
            logger.Log(aLevel, LogitLToString(aLevel, aIndent, aHeader));
        }

        // Handy utility to log an item with level and header
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // An early return skips all StringBuilder work for levels that would not be written.
            if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";

            // Lines are built with AppendLine, so each one ends in Environment.NewLine. The
            // closing line uses Append instead, so the returned text has no trailing newline.
            StringBuilder sb = new StringBuilder();

            // aIndent prefixes every line, which lets nested callers shift the whole block. With
            // aIndent of three spaces and header H, the output starts with three spaces plus H,
            // then three spaces plus four more and ChildHoursItem:, with the field lines indented
            // a further four.
            sb.AppendLine(aIndent + aHeader);
            sb.AppendLine(aIndent + "    ChildHoursItem:");

            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            sb.AppendLine(aIndent + "        mUpperID=" + mUpperID +
                ", mLowerID=" + mLowerID +
                ", mRequestID=" + mRequestID);
            // The fields are grouped three, three and two per line to keep each log line short. A
            // new field needs adding to one of these groups, to ToString, to Set, to Reset and to
            // the SQL column lists.
            sb.AppendLine(aIndent + "        mMondayHours=" + mMondayHours +
                ", mTuesdayHours=" + mTuesdayHours +
                ", mWednesdayHours=" + mWednesdayHours);
            // This line carries the last two hour fields.
            sb.AppendLine(aIndent + "        mThursdayHours=" + mThursdayHours +
                ", mFridayHours=" + mFridayHours);
            //--------------------------------------(EDIT ZONE END)----------------------------------------

            sb.Append(aIndent + "    End of ChildHoursItem");

            // The result is handed to Logit, or to any caller that wants to embed the block in
            // larger log text.
            return sb.ToString();
        }

        // Handy utility to log a long item with level and header
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // The same level check as LogitToString, so nothing is built when the level is
            // filtered out.
            if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(aIndent + aHeader);
            // Despite the longer header, this layout writes only mUpperID between the opening and
            // closing lines.
            sb.AppendLine(aIndent + "    ChildHoursItem:");
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            sb.AppendLine(aIndent + "        mUpperID=" + mUpperID);
            //--------------------------------------(EDIT ZONE END)----------------------------------------
            sb.Append(aIndent + "    End of ChildHoursItem");

            // Like LogitToString, the returned text has no trailing newline.
            return sb.ToString();
        }

        // Serialize item to xml
        public string ToXML()
        {
            try
            {
                // A new serializer is built for each call, keyed to ChildHoursItem, so only public
                // instance properties are written. CLASS_NAME is static and is left out.
                XmlSerializer mySerializer = new XmlSerializer(typeof(ChildHoursItem));

                // The StringWriter subclass comes from IdLibrary. Disposing it through using
                // happens after ToString has captured the text.
                using (StringWriter strWriter = new IdLibrary.Utf8StringWriter())
                {
                    // XmlSerializer writes the root element plus one child element per public
                    // property, in property declaration order.
                    mySerializer.Serialize(strWriter, this);
                    return strWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The original exception is kept as InnerException. Callers such as WriteFile see
                // a single Exception whose message is the method name.
                throw new Exception("ToXML", ex);
            }
        }

        // Inflate passed-in XML to class
        public ChildHoursItem FromXML(string xml)
        {
            // FromXML never changes this instance. It returns a fresh item, or null, and the
            // caller must copy the result in, as ReadFile does through Set.
            ChildHoursItem myItem = null;

            // Null or empty input skips deserialization and returns null, with no exception and no
            // log entry.
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer mySerializer = new XmlSerializer(typeof(ChildHoursItem));
                    // Deserialize creates the item through the parameterless constructor, so Reset
                    // defaults fill any property absent from the XML. Malformed XML throws and is
                    // wrapped below.
                    myItem = (ChildHoursItem)mySerializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    // The wrapped exception propagates to the caller. ReadFile catches it and
                    // turns it into false.
                    throw new Exception("FromXML", ex);
                }
            }
            // This is null when the input was null or empty.
            return myItem;
        }

        // Dump the contents of this class to a file
        public bool WriteFile(string fileName)
        {
            // Any failure is reported as false rather than thrown, and is logged at Info level
            // rather than Error.
            try
            {
                // StreamWriter(string) creates the file or overwrites an existing one, relative to
                // the working directory when the name is not rooted. Disposal flushes the XML text
                // before the method returns true.
                using (StreamWriter outFile = new StreamWriter(fileName))
                    outFile.Write(ToXML());
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        // Inflate passed-in file to this class
        public bool ReadFile(string fileName)
        {

            // Every failure path, including an unreadable file, bad XML, or an empty file that
            // gives a null item, ends in the catch with false and leaves this item's fields
            // unchanged.
            try
            {
                String buff;
                // The file is read whole into memory and closed before parsing begins.
                using (StreamReader inFile = new StreamReader(fileName))
                    buff = inFile.ReadToEnd();

                // An empty file makes FromXML return null, and the following Set then throws
                // NullReferenceException before changing any field.
                ChildHoursItem tempItem = FromXML(buff);
                // Copies the parsed values into this existing instance so callers keep their
                // reference. This is how Tester's fi1 receives fi2's data.
                Set(tempItem);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        // Standard Tester for routines
        public static bool Tester()
        {
            // The relative file name lands in the process working directory, and each run
            // overwrites it.
            String fileName = "testChildHours.xml";
            bool tstResult;

            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            string upperID = System.Guid.NewGuid().ToString();

            // Three stages run in order: construction, logging, then a file round trip. Any
            // exception or false result stops at the first failing stage and returns false.
            logger.Info("");
            logger.Info("Tester:1:");
            ChildHoursItem fi1;
            ChildHoursItem fi2;
            ChildHoursItem fi3;

            try
            {
                // fi1 starts at Reset defaults and is later overwritten by ReadFile.
                fi1 = new ChildHoursItem();
                // Sample 1 has all hours equal to 1, UpperID set to the fresh upperID and a newly
                // generated LowerID.
                fi2 = ChildHoursItem.BuildSample(upperID, 1);
                // fi3 is a copy of fi2.
                fi3 = new ChildHoursItem(fi2);
                // Only the copy's UpperID changes, so the LogitL output, which prints just
                // UpperID, differs from fi2's.
                fi3.UpperIDValue = "9fe6444f-6ea3-4466-a4c0-686e65e310e3";
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }

            try
            {
                // Exercises the static null-aware formatter on a non-null item.
                logger.Info("Tester: ToStringP(fi2)=[" + ChildHoursItem.ToStringP(fi2) + "]");

                logger.Info("");
                // An empty indent logs the block flush left.
                fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:");

                // Check logitl
                fi3.LogitL(LogLevel.Info, "   ", "Tester: LogitL with indent:");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }

            try
            {
                // Preserve it
                logger.Info("");

                // Write fi2 to file
                bool bResult = fi2.WriteFile(fileName);
                // A false from WriteFile means the file could not be written, so the read step has
                // nothing to read.
                if (bResult != true)
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                // Read file to fi1
                tstResult = fi1.ReadFile(fileName);
                // A false here covers a missing file, malformed XML and an empty file alike.
                if (tstResult != true)
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }
                // The round trip is judged only by WriteFile and ReadFile returning true. The
                // fields read back are logged but not compared with fi2.
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":");
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }
            //---------------------------------------(EDIT ZONE END)----------------------------------------

            logger.Info("Tester: tests completed successfully");
            // Reached only after every stage succeeded. The test file is left on disk.
            return true;
        }

        // Useful for testing, this gives pushable sample values
        public static ChildHoursItem BuildSample(string aUpperValue, int aValue)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");
            // A new LowerID is generated on every call, so two samples built with the same aValue
            // still get different LowerIDs. The value is discarded in the fallback branch.
            string lowerID = System.Guid.NewGuid().ToString();
            // Only 1, 2 and 3 select a sample. Any other aValue, including 0 or negatives, falls
            // to the default item.
            if (aValue == 1)
            {
                // The literal Upper and Lower IDs passed here are overwritten on the next two
                // lines. Only the literal RequestID and the hour values survive, so BuildSample(u,
                // 2) gives hours of 2 each, UpperID u, a fresh LowerID and the literal RequestID
                // of branch 2.
                ChildHoursItem fi1 = new ChildHoursItem("0fe64912-addf-4036-8dc9-b9facfab6aa1", "76235e45-58a3-4498-97d6-d61188099940", "b9c05d4e-a47f-478b-9ffc-5db31d971547", 1, 1, 1, 1, 1);
                fi1.UpperIDValue = aUpperValue;
                fi1.LowerIDValue = lowerID;
                return fi1;
            }
            else if (aValue == 2)
            {
                // Branch 2 has the same shape as branch 1, with its own RequestID literal and
                // hours of 2.
                ChildHoursItem fi1 = new ChildHoursItem("58d8a3ba-a7c0-4718-88de-fd359d2bed7d", "b754517f-7e1a-4290-b6e8-fd91f247dbd2", "65f6afc8-a4a6-431f-8ef4-9168f5379bb6", 2, 2, 2, 2, 2);
                fi1.UpperIDValue = aUpperValue;
                fi1.LowerIDValue = lowerID;
                return fi1;
            }
            else if (aValue == 3)
            {
                // Branch 3 has the same shape again, with its own RequestID literal and hours of
                // 3.
                ChildHoursItem fi1 = new ChildHoursItem("6b33074d-4b4f-45ec-b799-4c1a0d2dd63a", "c1ede3e3-4993-4184-bbb3-827293366641", "46495bc3-8616-4f1b-94f1-d770ddf9a2d4", 3, 3, 3, 3, 3);
                fi1.UpperIDValue = aUpperValue;
                fi1.LowerIDValue = lowerID;
                return fi1;
            }
            else
            {
                // The fallback ignores aUpperValue and returns an item equal to a Reset one.
                return new ChildHoursItem("00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000000", -1, -1, -1, -1, -1);
            }
            //---------------------------------------END EDIT ZONE-----------------------------------------
        }

        // Useful for testing, this pushes some values
        public bool UpdateSample()
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            logger.Info("UpdateSample:1: mRequestID = 079d5896-a78b-4437-80d5-f7a623d75e7d");
            // Only RequestID changes, and LowerID is left alone. That lets UpdateRecordByLowerId
            // still locate the stored row and lets TestDatabase's saved where clause keep
            // matching.
            mRequestID = "079d5896-a78b-4437-80d5-f7a623d75e7d";
            return true;
            //---------------------------------------(EDIT ZONE END)----------------------------------------
        }

        // Handy utility to create a table of this type
        public static TriResult CreateTable(string aTableName)
        {
            // This form passes a null connection and a null transaction, with IdLibrary's default
            // database name, user and password, to the fullest overload.
            return CreateTable(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
        }

        // Handy utility to create a table of this type
        public static TriResult CreateTable(string aTableName, SqlConnection aConnection)
        {
            // An explicit connection must not be null. Callers without one use the single-argument
            // form instead.
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            // With a connection supplied, the transaction is null and the database name and user
            // come from IdLibrary defaults.
            return CreateTable(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to create a table of this type
        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            // The transaction form requires both a connection and a transaction. TestDatabase
            // always calls this form.
            if (aTrans == null)
            {
                logger.Error("CreateTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return CreateTable(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to create a table of this type
        public static TriResult CreateTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            // Explicit credentials are used, with no connection or transaction.
            return CreateTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        // Handy utility to create a table of this type
        public static TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {

            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                TriResult ures;

                // The table name is inserted verbatim, with no schema prefix. Each ID column
                // defaults to NEWID(), while the hour columns are nullable ints with no default.
                // The column order here matches the SELECT list in SqlOpen, which fixes the
                // ordinals SqlRead uses.
                String combined = "CREATE TABLE " + aTableName + "("
                    + "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), RequestID UNIQUEIDENTIFIER DEFAULT NEWID(), MondayHours int, TuesdayHours int, WednesdayHours int, ThursdayHours int, FridayHours int"
                    + ")";

                // Statement execution and result mapping are left entirely to
                // IdLibrary.RunSqlNonQuery, whose TriResult is passed back.
                ures = IdLibrary.RunSqlNonQuery(combined, aConnection, aTrans, aDbName, aUserID, aPassword);

                logger.Trace("CreateTable: RunSql returned " + ures.ToString());
                // Either way the RunSqlNonQuery result is returned unchanged. Only an exception
                // thrown while building or running the statement turns into FAIL.
                if (ures == TriResult.FAIL) return ures;
                return ures;
                //---------------------------------------(EDIT ZONE END)----------------------------------------
            }
            catch (Exception ex)
            {
                logger.Error("CreateTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Handy utility to drop a table of this type
        public static TriResult DropTable(string aTableName)
        {
            // Uses the same default-filling pattern as CreateTable's single-argument form.
            return DropTable(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
        }

        // Handy utility to drop a table of this type
        public static TriResult DropTable(string aTableName, SqlConnection aConnection)
        {
            if (aConnection == null)
            {
                logger.Error("CreateTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            // With a connection supplied, the transaction is null and the database name and user
            // are defaults.
            return DropTable(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to drop a table of this type
        public static TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("DropTable: Null connection not allowed");
                return TriResult.FAIL;
            }
            // Both connection and transaction are required in this form. TestDatabase and
            // TestDatabaseDropTable use it.
            if (aTrans == null)
            {
                logger.Error("DropTable: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DropTable(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to drop a table of this type
        public static TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            // Explicit credentials are used, with no connection or transaction.
            return DropTable(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        // Handy utility to drop a table of this type
        public static TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {

            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                TriResult ures;

                // DROP targets the dbo schema explicitly, while CreateTable uses the name as
                // given. The two meet only when the table was created under dbo.
                String combined = "DROP TABLE dbo." + aTableName;

                ures = IdLibrary.RunSqlNonQuery(combined, aConnection, aTrans, aDbName, aUserID, aPassword);

                logger.Trace("DropTable: RunSql returned " + ures.ToString());
                // As in CreateTable, the RunSqlNonQuery result passes through unchanged, and
                // exceptions become FAIL.
                if (ures == TriResult.FAIL) return ures;
                return ures;
                //---------------------------------------(EDIT ZONE END)----------------------------------------
            }
            catch (Exception ex)
            {
                logger.Error("DropTable: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Handy utility to insert a record based on this class' data values
        public TriResult InsertRecord(string aTableName)
        {
            // Inserts using IdLibrary default credentials, with no connection or transaction.
            return InsertRecord(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
        }

        // Handy utility to insert a record based on this class' data values
        public TriResult InsertRecord(string aTableName, SqlConnection aConnection)
        {
            // An explicit connection must be non-null, and no transaction is used.
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to insert a record based on this class' data values with transaction added
        public TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("InsertRecord: Null connection not allowed");
                return TriResult.FAIL;
            }
            // Both connection and transaction are required. TestDatabase inserts through this form
            // and commits afterwards.
            if (aTrans == null)
            {
                logger.Error("InsertRecord: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return InsertRecord(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to insert a record based on this class' data values
        public TriResult InsertRecord(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            // Explicit credentials are used, with no connection or transaction.
            return InsertRecord(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        // Handy utility to insert a record based on this class' data values with transaction added
        public TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                TriResult ures;

                // Every column is written, including the IDs, so the NEWID() defaults never apply
                // through this path. Each ID goes through SqlEscape inside single quotes, and the
                // ints are appended as decimal text. With IDs a, b and c and all hours 1, the
                // statement is INSERT INTO T (...) Values ('a', 'b', 'c', 1, 1, 1, 1, 1); where
                // SQL Server must convert each quoted ID into a UNIQUEIDENTIFIER.
                String buff = "INSERT INTO " + aTableName + " ("
                    + "UpperID, LowerID, RequestID, MondayHours, TuesdayHours, WednesdayHours, ThursdayHours, FridayHours"
                    + ") Values ("
                    + "'" + SqlEscape(mUpperID) + "', '" + SqlEscape(mLowerID) + "', '" + SqlEscape(mRequestID) + "', " + mMondayHours + ", " + mTuesdayHours + ", " + mWednesdayHours + ", " + mThursdayHours + ", " + mFridayHours
                    + ");";

                // The connection, transaction and credentials are forwarded exactly as the
                // overload received them.
                ures = IdLibrary.RunSqlNonQuery(buff, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Info("InsertRecord:2: RunSqlNonQuery returned " + ures.ToString());
                // FAIL is logged and returned. Every other result passes through to the caller.
                if (ures == TriResult.FAIL)
                {
                    logger.Error("InsertRecord: SQL INSERT command failed");
                    return TriResult.FAIL;
                }
                //---------------------------------------(EDIT ZONE END)-----------------------------------------
                return ures;
            }
            catch (Exception ex)
            {
                logger.Error("InsertRecord: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Handy utility to update a record based on this class' data values
        public TriResult UpdateRecordByLowerId(string aTableName)
        {
            // Updates using IdLibrary default credentials, with no connection or transaction.
            return UpdateRecordByLowerId(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
        }

        // Handy utility to update a record based on this class' data values
        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
            // An explicit connection must be non-null, and no transaction is used.
            if (aConnection == null)
            {
                logger.Error("UpdateRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to update a record based on this class' data values with transaction added
        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if (aConnection == null)
            {
                logger.Error("UpdateRecordByLowerId: Null connection not allowed");
                return TriResult.FAIL;
            }
            // Both connection and transaction are required. TestDatabase updates through this
            // form.
            if (aTrans == null)
            {
                logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return UpdateRecordByLowerId(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD");
        }

        // Handy utility to update a record based on this class' data values
        public TriResult UpdateRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            // Explicit credentials are used, with no connection or transaction.
            return UpdateRecordByLowerId(aTableName, null, null, aDbName, aUserID, aPassword);
        }

        // Handy utility to update a record based on this class' data values with transaction added
        public TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                TriResult ures;

                // All eight columns are rewritten from the fields, LowerID included, set to the
                // very value the WHERE clause matches. Every row whose LowerID equals mLowerID
                // gets the same values, so LowerID must be set to the target row's value before
                // calling, and changing it afterwards would retarget a different row.
                String buff = "UPDATE " + aTableName + " SET "
                    + "UpperID = '" + SqlEscape(mUpperID) + "', LowerID = '" + SqlEscape(mLowerID) + "', RequestID = '" + SqlEscape(mRequestID) + "', MondayHours = " + mMondayHours + ", TuesdayHours = " + mTuesdayHours + ", WednesdayHours = " + mWednesdayHours + ", ThursdayHours = " + mThursdayHours + ", FridayHours = " + mFridayHours
                    + " WHERE LowerID ="
                    + "'" + SqlEscape(mLowerID) + "'"
                    + ";";

                // As with insert, the RunSqlNonQuery result decides the outcome.
                ures = IdLibrary.RunSqlNonQuery(buff, aConnection, aTrans, aDbName, aUserID, aPassword);
                logger.Trace("UpdateRecordByLowerId: RunSqlNonQuery returned " + ures.ToString());
                // Only FAIL is turned into an error log. TestDatabase accepts nothing but SUCCESS
                // from this method.
                if (ures == TriResult.FAIL)
                {
                    logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
                    return TriResult.FAIL;
                }
                //---------------------------------------(EDIT ZONE END)-----------------------------------------
                return ures;
            }
            catch (Exception ex)
            {
                logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Handy utility to delete all records of this type in a table by where clause
        public TriResult DeleteRecordByWhere(string aTableName, string aWhereClause)
        {
            // The where clause is passed on unchanged, with default credentials.
            return DeleteRecordByWhere(aTableName, null, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD, aWhereClause);
        }

        // Handy utility to delete all records of this type in a table by where clause
        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            // An explicit connection must be non-null, and no transaction is used.
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByWhere: Null connection not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD", aWhereClause);
        }

        // Handy utility to delete all records of this type in a table by where clause with transaction added
        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aWhereClause)
        {
            if (aConnection == null)
            {
                logger.Error("DeleteRecordByWhere: Null connection not allowed");
                return TriResult.FAIL;
            }
            // Both connection and transaction are required. TestDatabaseFinalRecordDelete uses
            // this form.
            if (aTrans == null)
            {
                logger.Error("DeleteRecordByWhere: Null transaction not allowed");
                return TriResult.FAIL;
            }
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "YOUR_DB_PASSWORD", aWhereClause);
        }

        // Handy utility to delete all records of this type in a table by where clause
        public TriResult DeleteRecordByWhere(string aTableName, string aDbName, string aUserID, string aPassword, string aWhereClause)
        {
            // Explicit credentials are used, with no connection or transaction.
            return DeleteRecordByWhere(aTableName, null, null, aDbName, aUserID, aPassword, aWhereClause);
        }

        // Handy utility to delete all records of this type in a table by where clause with transaction added
        public TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword, string aWhereClause)
        {
            // The instance's own fields are not used. The statement depends only on the table name
            // and the caller's where clause, which is why DeleteRecordByLowerId builds its LowerID
            // clause before calling here.
            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                TriResult ures;
                // aWhereClause is inserted verbatim after WHERE. Every matching row is deleted,
                // and the caller must supply a non-empty condition for the statement to be well
                // formed.
                String combined = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

                ures = IdLibrary.RunSqlNonQuery(combined, aConnection, aTrans, aDbName, aUserID, aPassword);
                // FAIL is logged and returned. Any other result is logged at Trace and returned as
                // is.
                if (ures == TriResult.FAIL)
                {
                    logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
                    return TriResult.FAIL;
                }
                logger.Trace("DeleteRecordByWhere: RunSql returned " + ures.ToString());
                return ures;
                //---------------------------------------(EDIT ZONE END)-----------------------------------------
            }
            catch (Exception ex)
            {
                logger.Error("DeleteRecordByWhere: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }
        // Handy utility to delete a record based on this class' data values, presumably with indexes set
        public TriResult DeleteRecordByLowerId(string aTableName)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            return DeleteRecordByWhere(aTableName, "LowerID = '" + SqlEscape(mLowerID) + "'");
            //---------------------------------------(EDIT ZONE END)-----------------------------------------
        }

        // Handy utility to delete a record based on this class' data values, presumably with indexes set
        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            return DeleteRecordByWhere(aTableName, aConnection, "LowerID = '" + SqlEscape(mLowerID) + "'");
            //---------------------------------------(EDIT ZONE END)-----------------------------------------
        }

        // Handy utility to delete a record based on this class' data values, presumably with indexes set
        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, "LowerID = '" + SqlEscape(mLowerID) + "'");
            //---------------------------------------(EDIT ZONE END)-----------------------------------------
        }

        // Handy utility to delete a record based on this class' data values, presumably with indexes set
        public TriResult DeleteRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            return DeleteRecordByWhere(aTableName, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
            //---------------------------------------(EDIT ZONE END)-----------------------------------------
        }

        // Handy utility to delete a record based on this class' data values, presumably with indexes set
        public TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aDbName, string aUserID, string aPassword)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            return DeleteRecordByWhere(aTableName, aConnection, aTrans, aDbName, aUserID, aPassword, "LowerID = '" + SqlEscape(mLowerID) + "'");
            //---------------------------------------(EDIT ZONE END)-----------------------------------------
        }

        // Handy utility to open a reader based on this class' passed-in indexes
        // The caller is responsible for closing the returned reader
        public SqlDataReader SqlOpen(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            // rc stays null until ExecuteReader succeeds, so the catch can only close a reader
            // that was actually opened.
            SqlDataReader rc = null;

            // The command is created on aConnection with no transaction attached. TestDatabase
            // therefore commits each pending transaction before it selects, because ADO.NET
            // rejects a command without the transaction while the connection has one pending.
            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                String combined = "SELECT UpperID, LowerID, RequestID, MondayHours, TuesdayHours, WednesdayHours, ThursdayHours, FridayHours FROM " + aTableName + " WHERE " + aWhereClause + ";";
                // The full SELECT text is logged at Info on every call.
                logger.Info("SqlOpen: command=[" + combined + "]");

                // Setup command object
                SqlCommand myCommand = new SqlCommand(combined, aConnection);
                // Try to open database and read information.
                rc = myCommand.ExecuteReader();
                //---------------------------------------(EDIT ZONE END)-----------------------------------------
                return rc;
            }
            catch (Exception ex)
            {
                logger.Error("SqlOpen: Got ex: " + ex);
                // Any exception gives null rather than a reader. SqlSelectByWhere maps that null
                // to FAIL.
                if ((rc != null) && (!rc.IsClosed)) rc.Close();
                return null;
            }
        }

        // Handy utility to read a record based on this class' existing index values
        public TriResult SqlRead(SqlDataReader myReader)
        {
            // SqlRead consumes exactly one row per call. Repeated calls on the same open reader
            // step through further rows, each overwriting this item's fields.
            try
            {
                // Always call Read before accessing data.
                bool bResult;

                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                bResult = myReader.Read();
                // When there are no more rows the result is NOTFOUND, the fields stay untouched
                // and the reader stays open for its owner to close.
                if (bResult == false) return TriResult.NOTFOUND;

                // Columns are read by ordinal, so they must come in SqlOpen's SELECT order. A NULL
                // ID throws from GetGuid, and each Guid is stored back as text in the default
                // hyphenated format.
                mUpperID = myReader.GetGuid(0).ToString();
                mLowerID = myReader.GetGuid(1).ToString();
                mRequestID = myReader.GetGuid(2).ToString();
                // GetInt32 throws on a NULL hour column, since CreateTable's int columns allow
                // NULL. Fields assigned before the throw keep their new values. For example, if
                // MondayHours is NULL, all three IDs have already been replaced while every hour
                // count still holds its old value.
                mMondayHours = myReader.GetInt32(3);
                mTuesdayHours = myReader.GetInt32(4);
                mWednesdayHours = myReader.GetInt32(5);
                mThursdayHours = myReader.GetInt32(6);
                mFridayHours = myReader.GetInt32(7);
                //---------------------------------------(EDIT ZONE END)-----------------------------------------

                return TriResult.SUCCESS;
            }
            catch (Exception ex)
            {
                logger.Error("SqlRead: Got ex: " + ex);
                // On failure the reader is closed here, so SqlSelectByWhere's own close check sees
                // it as already closed.
                if ((myReader != null) && (!myReader.IsClosed)) myReader.Close();
                return TriResult.FAIL;
            }
        }

        // Handy utility to select record
        public TriResult SqlSelectByLowerId(string aTableName, SqlConnection aConnection)
        {
            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            return SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlEscape(mLowerID) + "'");
            //---------------------------------------(EDIT ZONE END)-----------------------------------------
        }

        // Handy utility to select record by a where clause
        public TriResult SqlSelectByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
        {
            // myReader is kept outside the try so the catch can close a reader that SqlOpen
            // opened.
            SqlDataReader myReader = null;

            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                myReader = SqlOpen(aTableName, aConnection, aWhereClause);
                // A null from SqlOpen means the query failed, and it has already been logged
                // there.
                if (myReader == null) return TriResult.FAIL;

                // Only the first matching row is loaded. Any further rows are discarded when the
                // reader closes on the next line.
                TriResult dbResult = SqlRead(myReader);
                // The reader is closed before SqlSelectSubrecords runs. A SqlConnection without
                // multiple active result sets allows only one open reader, so further commands on
                // aConnection would fail while it stayed open.
                if ((myReader != null) && (!myReader.IsClosed)) myReader.Close();
                // NOTFOUND and FAIL return straight away. Only a loaded row goes on to the
                // subrecord step.
                if (dbResult != TriResult.SUCCESS) return dbResult;
                //---------------------------------------(EDIT ZONE END)-----------------------------------------
                return SqlSelectSubrecords(aConnection);
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectByWhere: Got ex: " + ex);
                if ((myReader != null) && (!myReader.IsClosed)) myReader.Close();
                return TriResult.FAIL;
            }
        }

        // Handy utility to select other objects that reference this record
        public TriResult SqlSelectSubrecords(SqlConnection aConnection)
        {
            // The method returns SUCCESS without touching the database, and that value becomes
            // SqlSelectByWhere's overall result after a successful read.
            try
            {
                //--------------------------------------BEGIN EDIT ZONE----------------------------------------
                //---------------------There is nothing to do at this time. Leave as last line
                return TriResult.SUCCESS;
                //---------------------------------------(EDIT ZONE END)-----------------------------------------
            }
            catch (Exception ex)
            {
                logger.Error("SqlSelectSubrecords: Got ex: " + ex);
                return TriResult.FAIL;
            }
        }

        // Database tester function, DESTRUCTIVE
        public static bool TestDatabase(bool aDeleteAtEnd, string aDbName, string aUserID, string aPassword)
        {
            // ures and sqlRes hold the results of the write calls and of the select calls
            // respectively.
            TriResult ures, sqlRes;
            SqlConnection myConnection = null;
            SqlTransaction myTrans = null;

            //--------------------------------------BEGIN EDIT ZONE----------------------------------------
            string upperID = System.Guid.NewGuid().ToString();

            // The steps run in a fixed order: build a sample, open the connection, drop any old
            // table, create the table, check the row is absent, insert it, read it back, update
            // it, read it again, and optionally delete the row and drop the table. Each step
            // returns false on its first failure.
            logger.Info("");
            logger.Info("TestDatabase:1:");
            ChildHoursItem fi1, fi2;
            string whereClause;

            try
            {
                // Sample 1 gives a fresh LowerID, so the absence check before insert should find
                // nothing.
                fi1 = BuildSample(upperID, 1);
                fi1.Logit(LogLevel.Info, "", "TestDatabase: Sample record:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: Build sample record test got ex: " + ex);
                return false;
            }

            // Test open
            logger.Info("TestDatabase:2: Testing OpenDb");
            try
            {
                // The connection opened here is the only one used, and every return after this
                // point closes it.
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

            // Try a drop first
            logger.Info("TestDatabase:3: Testing initial DropTable");
            try
            {
                // The initial drop runs in its own transaction, and any error result is only
                // logged, since the table may not exist yet on a first run.
                myTrans = myConnection.BeginTransaction();
                ures = DropTable("ChildHoursItem", myConnection, myTrans);
                if (IdLibrary.AnyIdError(ures))
                {
                    logger.Info("TestDatabase: Initial drop of 'ChildHoursItem' returned " + ures + ", ignore");
                }
                else
                {
                    logger.Info("TestDatabase: Initial drop of 'ChildHoursItem' returned " + ures);
                }
                // The transaction is committed even when the drop reported an error, and myTrans
                // is nulled so the catch does not roll back a finished transaction.
                myTrans.Commit();
                myTrans = null;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: DropTable test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                myConnection.Close();
                return false;
            }

            // Try to create a table
            logger.Info("TestDatabase:4: Testing CreateTable");
            try
            {
                // Creation must succeed. Any error result from IdLibrary.AnyIdError rolls back,
                // closes and fails the test.
                myTrans = myConnection.BeginTransaction();
                ures = CreateTable("ChildHoursItem", myConnection, myTrans);
                logger.Info("TestDatabase: CreateTable test returned " + ures.ToString());
                if (IdLibrary.AnyIdError(ures))
                {
                    logger.Info("TestDatabase: Create of 'ChildHoursItem' failed (Cnt=" + ures.ToString() + ")");
                    myTrans.Rollback();
                    myTrans = null;
                    myConnection.Close();
                    return false;
                }
                logger.Info("TestDatabase: Create of 'ChildHoursItem' success");
                myTrans.Commit();
                myTrans = null;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: CreateTable test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                myConnection.Close();
                return false;
            }

            // Test init
            logger.Info("TestDatabase:5: Testing InsertRecord");
            try
            {
                // Attempt to select before adding
                fi2 = new ChildHoursItem();
                // Only LowerID is copied. SqlSelectByLowerId builds its where clause from that
                // field, so the other Reset defaults do not matter to the query.
                fi2.mLowerID = fi1.mLowerID;
                sqlRes = fi2.SqlSelectByLowerId("ChildHoursItem", myConnection);
                logger.Info("TestDatabase:5.1: SqlSelectByLowerId returned " + sqlRes.ToString());
                // Anything but NOTFOUND, including FAIL, stops the test. A row already present
                // would make the later checks meaningless.
                if (sqlRes != TriResult.NOTFOUND)
                {
                    logger.Info("TestDatabase:5.2: Already a " + fi1.mLowerID + " record in db. Insert will fail");
                    myConnection.Close();
                    return false;
                }

                // Add a test record
                myTrans = myConnection.BeginTransaction();
                // The insert runs inside a transaction that is committed before the read-back,
                // because SqlOpen's command carries no transaction.
                ures = fi1.InsertRecord("ChildHoursItem", myConnection, myTrans);
                if (IdLibrary.AnyIdError(ures))
                {
                    logger.Info("TestDatabase: Insert record 1 for 'ChildHoursItem' failed (Cnt=" + ures.ToString() + ")");
                    myTrans.Rollback();
                    myTrans = null;
                    myConnection.Close();
                    return false;
                }
                // myTrans is nulled after commit so an exception in the following select does not
                // try to roll back a committed transaction.
                myTrans.Commit();
                myTrans = null;

                // Attempt to select to verify it is there
                fi2 = new ChildHoursItem();
                // A fresh item proves the values come from the database and not from fi1.
                fi2.mLowerID = fi1.mLowerID;
                sqlRes = fi2.SqlSelectByLowerId("ChildHoursItem", myConnection);
                // Both NOTFOUND and FAIL count as failure here.
                if (sqlRes != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:5.4: Failed to get " + fi1.mLowerID + " record from db.");
                    myConnection.Close();
                    return false;
                }

                // The row as read back is logged. Its fields are not compared with fi1's.
                fi2.Logit(LogLevel.Info, "", "TestDatabase: After insert:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                myConnection.Close();
                return false;
            }

            // Test update
            logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
            try
            {
                // Remember how to find this record for later use
                whereClause = "LowerID = '" + SqlEscape(fi1.mLowerID) + "'";

                // Update it
                if (!fi1.UpdateSample())
                {
                    // The UpdateSample code shown always returns true, so this branch does not
                    // trigger with it.
                    logger.Info("TestDatabase: Update Sample for 'ChildHoursItem' failed ");
                    myConnection.Close();
                    return false;
                }

                // After UpdateSample, fi1 differs from the stored row only in RequestID.
                fi1.Logit(LogLevel.Info, "", "TestDatabase: After update sample:");

                myTrans = myConnection.BeginTransaction();
                // This check is stricter than the AnyIdError checks above: only SUCCESS lets the
                // test continue.
                ures = fi1.UpdateRecordByLowerId("ChildHoursItem", myConnection, myTrans);
                if (ures != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase: Update record 1 for 'ChildHoursItem' failed (Cnt=" + ures.ToString() + ")");
                    myTrans.Rollback();
                    myConnection.Close();
                    return false;
                }
                // The commit must come before the select below, for the same transaction reason as
                // after the insert.
                myTrans.Commit();
                myTrans = null;

                // Attempt to select it again
                fi2 = new ChildHoursItem();
                fi2.mLowerID = fi1.mLowerID;
                // whereClause matches on LowerID, which UpdateSample left unchanged, so it finds
                // the updated row.
                sqlRes = fi2.SqlSelectByWhere("ChildHoursItem", myConnection, whereClause);
                if (sqlRes != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabase:6.4: Failed to get " + fi1.mLowerID + " record from db.");
                    myConnection.Close();
                    return false;
                }

                // The read-back row should now show the RequestID set by UpdateSample, but it is
                // only logged, not compared.
                fi2.Logit(LogLevel.Info, "", "TestDatabase: After update:");
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                myConnection.Close();
                return false;
            }
            //---------------------------------------(EDIT ZONE END)-----------------------------------------

            if (aDeleteAtEnd)
            {
                // Delete the record
                if (!TestDatabaseFinalRecordDelete(myConnection, fi1, whereClause))
                {
                    // The row delete is checked before the drop, so a failed delete keeps the
                    // table for inspection.
                    logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
                    myConnection.Close();
                    return false;
                }

                // Drop the table
                if (!TestDatabaseDropTable(myConnection))
                {
                    // A drop failure still closes the connection before returning.
                    logger.Info("TestDatabase: TestDatabaseDropTable() failed");
                    myConnection.Close();
                    return false;
                }
            }

            logger.Info("TestDatabase: tests completed successfully");
            // Without aDeleteAtEnd, the table and the updated row are left in the database.
            myConnection.Close();
            return true;
        }

        /// <summary>
        /// Deletes the test row, then confirms that the same where clause finds nothing. The caller
        /// owns myConnection and closes it, so this method never does.
        /// </summary>
        public static bool TestDatabaseFinalRecordDelete(SqlConnection myConnection, ChildHoursItem fi1, string whereClause)
        {
            TriResult ures;
            ChildHoursItem fi2;
            // Nulling myTrans after commit or rollback keeps the catch from touching a transaction
            // that has already finished.
            SqlTransaction myTrans = null;

            // Delete the record
            logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
            try
            {
                myTrans = myConnection.BeginTransaction();
                // The delete depends only on whereClause, since DeleteRecordByWhere ignores fi1's
                // fields.
                ures = fi1.DeleteRecordByWhere("ChildHoursItem", myConnection, myTrans, whereClause);
                // Only SUCCESS counts. Any other result rolls back the delete.
                if (ures != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseFinalTableDelete: Delete record for 'ChildHoursItem' failed (Cnt=" + ures.ToString() + ")");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    return false;
                }
                // The commit must come before the select below, which runs without a transaction.
                myTrans.Commit();
                myTrans = null;

                // Attempt to select it again
                fi2 = new ChildHoursItem();
                fi2.mLowerID = fi1.mLowerID;
                ures = fi2.SqlSelectByWhere("ChildHoursItem", myConnection, whereClause);
                // NOTFOUND is the only passing result. A SUCCESS means the row survived, and a
                // FAIL means the check itself broke, so both return false.
                if (ures != TriResult.NOTFOUND)
                {
                    fi2.Logit(LogLevel.Error, "", "TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
                    return false;
                }
                // The connection is left open for the caller's table drop.
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                return false;
            }
        }

        // Utility to test if table can be dropped even if records in it. Commits or rolls back
        public static bool TestDatabaseDropTable(SqlConnection myConnection)
        {
            // Drop the table
            TriResult ures;
            // myTrans starts null so the catch rolls back only a transaction that was actually
            // begun.
            SqlTransaction myTrans = null;

            logger.Info("TestDatabaseDropTable:1: Testing final DropTable");
            try
            {
                // Unlike the initial drop in TestDatabase, this one must return exactly SUCCESS or
                // the test fails.
                myTrans = myConnection.BeginTransaction();
                ures = DropTable("ChildHoursItem", myConnection, myTrans);
                if (ures != TriResult.SUCCESS)
                {
                    logger.Info("TestDatabaseDropTable: Final drop of 'ChildHoursItem' returned " + ures.ToString() + ", returning false");
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                        myTrans = null;
                    }
                    return false;
                }
                logger.Info("TestDatabaseDropTable: test completed successfully");
                // Committing makes the drop permanent, and myTrans is nulled before returning
                // true.
                myTrans.Commit();
                myTrans = null;

                return true;
            }
            catch (Exception ex)
            {
                logger.Error("TestDatabaseDropTable: got ex: " + ex);
                if (myTrans != null)
                {
                    myTrans.Rollback();
                    myTrans = null;
                }
                return false;
            }
        }

        //----------------------------------------------------------------------

    } // End of ChildHoursItem
} // End of ChildCare namespace
