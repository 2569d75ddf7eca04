/*
 * Holds one record of Monday-to-Friday hours keyed by three ID strings, and moves it between
 * memory, XML text and files, log output and a SQL Server table. Constructors and the two Set
 * overloads copy the eight fields; ToXML and FromXML run XmlSerializer over the public properties,
 * and WriteFile and ReadFile wrap them with file IO. Each database operation is a family of
 * overloads: the shorter forms fill in defaults or check their arguments, then forward to the full
 * form, which builds a SQL string and passes it to IdLibrary.RunSqlNonQuery. Reads go through
 * SqlOpen, then SqlRead, then SqlSelectSubrecords. Tester and TestDatabase run these paths end to
 * end, TestDatabase on a table named AuthorizedHoursItem using explicit transactions.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using NLog;

using ChildCare;

namespace ChildCare
{
	/// <summary>
	/// Binary-serializable; the XML path uses XmlSerializer instead, which needs the public
	/// parameterless constructor and the public read/write properties.
	/// </summary>
	[System.Serializable()]
	public class AuthorizedHoursItem
	{
		/// <summary>
		/// Type.ToString gives the namespace-qualified name, so this holds
		/// "ChildCare.AuthorizedHoursItem". It is public, static and not readonly, so any code can
		/// reassign it.
		/// </summary>
		public static string CLASS_NAME = typeof(AuthorizedHoursItem).ToString();
		/// <summary>
		/// One logger is shared by every instance and by the static helpers; GetCurrentClassLogger
		/// names it after this class.
		/// </summary>
		static Logger logger = LogManager.GetCurrentClassLogger();

		// Definition

#region Member data

		private string mUpperID;
		/// <summary>
		/// Together with mUpperID and mRequestID, this is kept as text in GUID form. SqlRead fills
		/// it from a uniqueidentifier column via Guid.ToString, and the SQL builders send it back
		/// as a quoted string literal.
		/// </summary>
		private string mLowerID;
		private string mRequestID;
		/// <summary>
		/// Hours are whole ints. Reset sets them to -1, and nothing in this class checks their
		/// range before they are written to XML or SQL.
		/// </summary>
		private int mMondayHours;
		private int mTuesdayHours;
		private int mWednesdayHours;
		private int mThursdayHours;
		private int mFridayHours;

		/// <summary>
		/// These properties pass values straight through with no validation. XmlSerializer writes
		/// them as elements named after the properties, so renaming one changes the XML that
		/// ReadFile can load.
		/// </summary>
		public string UpperIDValue { get { return mUpperID; } set { mUpperID = value; } }
		public string LowerIDValue { get { return mLowerID; } set { mLowerID = value; } }
		public string RequestIDValue { get { return mRequestID; } set { mRequestID = value; } }
		public int MondayHoursValue { get { return mMondayHours; } set { mMondayHours = value; } }
		public int TuesdayHoursValue { get { return mTuesdayHours; } set { mTuesdayHours = value; } }
		public int WednesdayHoursValue { get { return mWednesdayHours; } set { mWednesdayHours = value; } }
		public int ThursdayHoursValue { get { return mThursdayHours; } set { mThursdayHours = value; } }
		public int FridayHoursValue { get { return mFridayHours; } set { mFridayHours = value; } }

#endregion

		// Constructors

		public AuthorizedHoursItem()
		{
			// XmlSerializer also uses this constructor before it assigns the elements it finds, so
			// any element missing from the XML keeps its Reset value.
			Reset();
		}

		public AuthorizedHoursItem(string aUpperID, string aLowerID, string aRequestID, int aMondayHours, int aTuesdayHours, int aWednesdayHours, int aThursdayHours, int aFridayHours)
		{
			// Stores the arguments exactly as given; null IDs are accepted here.
			Set(aUpperID, aLowerID, aRequestID, aMondayHours, aTuesdayHours, aWednesdayHours, aThursdayHours, aFridayHours);
		}

		public AuthorizedHoursItem(AuthorizedHoursItem aItem)
		{
			// A null aItem throws NullReferenceException inside Set, because Set dereferences it
			// to read the first field.
			Set(aItem);
		}

		/// <summary>
		/// Returns every field to the fixed defaults also used by the fallback branch of
		/// BuildSample: the all-zero GUID string for each ID and -1 for each day.
		/// </summary>
		public void Reset()
		{
			mUpperID = "00000000-0000-0000-0000-000000000000";
			mLowerID = "00000000-0000-0000-0000-000000000000";
			mRequestID = "00000000-0000-0000-0000-000000000000";
			mMondayHours = -1;
			mTuesdayHours = -1;
			mWednesdayHours = -1;
			mThursdayHours = -1;
			mFridayHours = -1;
		}

		/// <summary>
		/// Overwrites all eight fields with no checks. Callers that need a partial change use the
		/// individual properties instead.
		/// </summary>
		public void Set(string aUpperID, string aLowerID, string aRequestID, int aMondayHours, int aTuesdayHours, int aWednesdayHours, int aThursdayHours, int aFridayHours)
		{
			mUpperID = aUpperID;
			mLowerID = aLowerID;
			mRequestID = aRequestID;
			mMondayHours = aMondayHours;
			mTuesdayHours = aTuesdayHours;
			mWednesdayHours = aWednesdayHours;
			mThursdayHours = aThursdayHours;
			mFridayHours = aFridayHours;
		}

		/// <summary>
		/// Reads aFrom's private fields directly, which is allowed within the same class. If aFrom
		/// is null the first read throws, so this instance is left unchanged.
		/// </summary>
		public void Set(AuthorizedHoursItem aFrom)
		{
			mUpperID = aFrom.mUpperID;
			mLowerID = aFrom.mLowerID;
			mRequestID = aFrom.mRequestID;
			mMondayHours = aFrom.mMondayHours;
			mTuesdayHours = aFrom.mTuesdayHours;
			mWednesdayHours = aFrom.mWednesdayHours;
			mThursdayHours = aFrom.mThursdayHours;
			mFridayHours = aFrom.mFridayHours;
		}

		// Display methods

		public static string ToStringP(AuthorizedHoursItem aValue)
		{
			// A null-safe form of ToString for log lines, where a null item would otherwise throw.
			if (aValue == null)
				return "null";
			return aValue.ToString();
		}

		public override string ToString()
		{
				// Gives every field on one comma-separated line with the field names, for a single
				// log entry.
				return (
					"mUpperID=" + mUpperID +
					", mLowerID=" + mLowerID +
					", mRequestID=" + mRequestID +
					", mMondayHours=" + mMondayHours +
					", mTuesdayHours=" + mTuesdayHours +
					", mWednesdayHours=" + mWednesdayHours +
					", mThursdayHours=" + mThursdayHours +
					", mFridayHours=" + mFridayHours);
		}

		/// <summary>
		/// When IdLibrary.WithinLoggerLevel rejects aLevel, LogitToString returns an empty string,
		/// and that empty string is still handed to logger.Log.
		/// </summary>
		public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader)
		{
			logger.Log(aLevel, LogitToString(aLevel, aIndent, aHeader));
		}

		/// <summary>
		/// The short form of Logit; its text lists only mUpperID.
		/// </summary>
		public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader)
		{
			logger.Log(aLevel, LogitLToString(aLevel, aIndent, aHeader));
		}

		/// <summary>
		/// Builds a multi-line block: the header, a type line, three lines of fields grouped three,
		/// three and two, then an end marker. Each line is prefixed with aIndent so nested objects
		/// can line up.
		/// </summary>
		public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
		{
			StringBuilder v = new StringBuilder();

            // The level is checked before any text is built, so a filtered-out call costs only
            // this test.
            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return (string.Empty);

			v.AppendLine(aIndent + aHeader);

			v.AppendLine(aIndent + "    AuthorizedHoursItem:");
			v.AppendLine(aIndent + "        mUpperID=" + mUpperID +
				", mLowerID=" + mLowerID +
				", mRequestID=" + mRequestID);
			v.AppendLine(aIndent + "        mMondayHours=" + mMondayHours +
				", mTuesdayHours=" + mTuesdayHours +
				", mWednesdayHours=" + mWednesdayHours);
			v.AppendLine(aIndent + "        mThursdayHours=" + mThursdayHours +
				", mFridayHours=" + mFridayHours);
			// Append instead of AppendLine, so the block has no trailing newline and the logger's
			// own line ending is not doubled.
			v.Append(aIndent + "    End of AuthorizedHoursItem");

			return (v.ToString());	
		}

		/// <summary>
		/// Has the same gate and framing as LogitToString, but lists only mUpperID.
		/// </summary>
		public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
		{
			StringBuilder v = new StringBuilder();

            if (!IdLibrary.WithinLoggerLevel(aLevel))
                return (string.Empty);

			v.AppendLine(aIndent + aHeader);
			v.AppendLine(aIndent + "    AuthorizedHoursItem:");
			v.AppendLine(aIndent + "        mUpperID=" + mUpperID);
			v.Append(aIndent + "    End of AuthorizedHoursItem");

			return (v.ToString());
		}

		// Composite IO Methods

#region Composite IO Methods

		public string ToXML()
		{
			try
			{
				// A new serializer is built on every call. Its output comes from the public
				// properties, not the private fields.
				XmlSerializer xs = new XmlSerializer(typeof(AuthorizedHoursItem));
				// The writer type comes from IdLibrary. ToString on it returns the whole
				// serialized document.
				using(StringWriter textWriter = new IdLibrary.Utf8StringWriter())
				{
					xs.Serialize(textWriter, this);
					return(textWriter.ToString());
				}
			}
			catch (Exception ex){	
					// Any serializer failure is logged at Error and rethrown wrapped with the
					// message "ToXML", so WriteFile sees it as an exception.
					logger.Error("ToXML: Exception '" + ex + "'");
					throw new Exception("ToXML",ex);
				}
		}


		/// <summary>
		/// Does not touch this instance; it returns a separate new object. ReadFile copies that
		/// object into this one with Set.
		/// </summary>
		public AuthorizedHoursItem FromXML(string xml)
		{
			AuthorizedHoursItem result = null;
			// If xml is null or empty, no parsing happens and the method returns null.
			if((null!=xml)&&(0<xml.Length))
			{
				try
				{
					XmlSerializer xs = new XmlSerializer(typeof(AuthorizedHoursItem));
					XmlReaderSettings settings = new XmlReaderSettings();
					// A document that contains a DTD makes the reader throw XmlException, and the
					// catch below wraps it. With a null resolver, no external resources are
					// fetched while reading.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using(XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
					{
						result = (AuthorizedHoursItem)xs.Deserialize(reader);
					}
				}
				catch (Exception ex){
					logger.Error("FromXML: Got exception '" + ex + "'");
					// Parse and deserialize errors are logged and rethrown wrapped as "FromXML",
					// with the original exception as the inner one.
					throw new Exception("FromXML",ex);
					}
			}
			return(result);
		}

		/// <summary>
		/// Returns false rather than throwing. Exceptions from ToXML and from file access are both
		/// caught here and logged at Info level.
		/// </summary>
		public bool WriteFile(string fileName)
		{
			try
			{
				// This StreamWriter constructor creates the file or overwrites an existing one,
				// using UTF-8 encoding.
				using (StreamWriter strm = new StreamWriter(fileName))
					strm.Write(ToXML());
			}
			catch (Exception ex){	
				logger.Info("WriteFile: Got exception '" + ex + "'");
				return(false);
				}
			return(true);
		}

		/// <summary>
		/// Returns true only when the file is read, parsed and copied into this instance; on any
		/// failure it returns false and this instance keeps its previous values.
		/// </summary>
		public bool ReadFile(string fileName)
		{
			try
			{
				string contents;
				using (StreamReader reader = new StreamReader(fileName))
					contents = reader.ReadToEnd();

				// An empty file makes FromXML return null. Set(null) then throws before assigning
				// anything, so the catch returns false with no field changed.
				AuthorizedHoursItem item = FromXML(contents);
				Set(item);
			}
			catch (Exception ex){	
				logger.Info("ReadFile: Got exception '" + ex + "'");
				return(false);
				}
			return(true);
		}
#endregion

		// Testing methods

		public static bool Tester()
		{
			// A relative name, so the file is created in the current working directory and
			// overwritten on every run.
			string testFile = "testAuthorizedHours.xml";
			bool boolResult;
			AuthorizedHoursItem item1, item2, item3;
			// A fresh GUID each run, so the sample's UpperID differs between runs.
			string upperID = Guid.NewGuid().ToString();

			logger.Info("");
			logger.Info("Tester:1:");
			try
			{
				// item1 starts with Reset values, so after the file round trip its logged fields
				// show only what came back from the XML written from item2.
				item1 = new AuthorizedHoursItem();
				item2 = BuildSample(upperID, 1);
				item3 = new AuthorizedHoursItem(item2);
				// Changing item3 after copying shows the copy is independent: item2 keeps its own
				// UpperID.
				item3.UpperIDValue = "2469186b-816c-4890-a819-561bc4649b25";
			}
			catch (Exception ex)
			{
				logger.Error("Tester: Constructor test got ex: " + ex);
				return(false);
			}

			try
			{
				logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(item2) + "]");

				logger.Info("");
				item2.Logit(NLog.LogLevel.Info, "", "Tester: Logit without indent:");

				item3.LogitL(NLog.LogLevel.Info, "   ", "Tester: LogitL with indent:");
			}
			catch (Exception ex)
			{
				logger.Error("Tester: Logit test got ex: " + ex);
				return(false);
			}
			
			try
			{
				logger.Info("");

				// Writes item2, then reads the file back into item1, giving an XML round trip
				// through disk.
				boolResult = item2.WriteFile(testFile);
				if(false == boolResult)
				{
					logger.Info("Tester: WriteFile(" + testFile + ") failed, returning false");
					return(false);
				}

				boolResult = item1.ReadFile(testFile);
				if(false == boolResult)
				{
					logger.Info("Tester: Read " + testFile + " failed, returning false");
					return(false);
				}
				item1.Logit(NLog.LogLevel.Info, "", "Tester: Read " + testFile + ":");
			}
			catch (Exception ex)
			{
				logger.Error("Tester: Read/Write test got ex: " + ex);
				return(false);
			}

			logger.Info("Tester: tests completed successfully");

			return(true);
		}

		/// <summary>
		/// aValue 1, 2 or 3 picks a fixed sample whose five day values all equal aValue. In those
		/// cases UpperID is replaced by aUpperValue and LowerID by a new GUID; any other aValue
		/// gives the Reset defaults and ignores aUpperValue. For example, BuildSample(x, 2) gives
		/// hours 2,2,2,2,2, UpperID x, a fresh LowerID and the fixed RequestID of sample 2.
		/// </summary>
		public static AuthorizedHoursItem BuildSample(string aUpperValue, int aValue)
		{
			logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");
			AuthorizedHoursItem rc;
			// Generated on every call, even when the fallback branch does not use it.
			string lowerID = Guid.NewGuid().ToString();

			if(1==aValue)
			{
				rc = new AuthorizedHoursItem("804294e9-c37b-44bf-bd79-c3b43487891a","70278bef-aac3-4af5-9bcb-a369a5323658","e20254df-ca76-4f84-84ef-8854f71c373b",1,1,1,1,1);
				rc.UpperIDValue = aUpperValue;
				rc.LowerIDValue = lowerID;
			}
			else if(2==aValue)
			{
				rc = new AuthorizedHoursItem("88241ab2-3a9a-4fba-8d43-6d95dcc417af","eb1c3804-0f1a-42d7-a74d-be49b06f5ba6","5c18b0b4-9b9e-431e-956a-c65063d05972",2,2,2,2,2);
				rc.UpperIDValue = aUpperValue;
				rc.LowerIDValue = lowerID;
			}
			else if(3==aValue)
			{
				rc = new AuthorizedHoursItem("610afec1-042a-4e82-aad8-82d58bc8afeb","3c3ab5f6-d1c1-4a13-a3cd-f78183acc85d","46156619-a2fb-4a0a-b3cb-71ce47071cdd",3,3,3,3,3);
				rc.UpperIDValue = aUpperValue;
				rc.LowerIDValue = lowerID;
			}
			else
			{
				// This matches the Reset defaults exactly.
				rc = new AuthorizedHoursItem("00000000-0000-0000-0000-000000000000","00000000-0000-0000-0000-000000000000","00000000-0000-0000-0000-000000000000",-1,-1,-1,-1,-1);
			}

			return(rc);
		}

		/// <summary>
		/// Changes only mRequestID and always returns true. LowerID is untouched, so an update
		/// keyed on LowerID still finds the row that was inserted before this call.
		/// </summary>
		public bool UpdateSample()
		{
			logger.Info("UpdateSample:1: mRequestID = d65232e8-5d6d-4636-98ce-fdb835fc821d");
			mRequestID = "d65232e8-5d6d-4636-98ce-fdb835fc821d";
			return(true);
		}

		// Database methods

#region Table Drop and Create

		public static IdLibrary.TriResult CreateTable(string aTableName)
		{
			// No connection or transaction is passed; RunSqlNonQuery gets nulls along with
			// IdLibrary's default database name, user and password.
			return(CreateTable(aTableName,null,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				IdLibrary.DEFT_USERPASSWORD));
		}

		public static IdLibrary.TriResult CreateTable(string aTableName, SqlConnection aConnection)
		{
			// Returns FAIL without building or running any SQL.
			if(null==aConnection)
			{
				logger.Error("CreateTable: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			// Forwards the connection with a null transaction, the default database name and user
			// ID, and a fixed password literal.
			return(CreateTable(aTableName,aConnection,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		/// <summary>
		/// Both the connection and the transaction must be non-null, or the method returns FAIL
		/// without any database call.
		/// </summary>
		public static IdLibrary.TriResult CreateTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			if(null==aConnection)
			{
				logger.Error("CreateTable: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			if(null==aTrans)
			{
				logger.Error("CreateTable: Null transaction not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(CreateTable(aTableName,aConnection,aTrans,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		/// <summary>
		/// Explicit credentials with no connection; the null connection and transaction are left
		/// for RunSqlNonQuery to handle.
		/// </summary>
		public static IdLibrary.TriResult CreateTable(string aTableName, string aDbName, string aUserID, string aPassword)
		{
			return(CreateTable(aTableName,null,null,aDbName,aUserID,aPassword));
		}

		/// <summary>
		/// This is the overload that every other CreateTable form forwards to. Any exception
		/// becomes FAIL instead of propagating, so callers only need to check the TriResult.
		/// </summary>
		public static IdLibrary.TriResult CreateTable(string aTableName, 
			SqlConnection aConnection, SqlTransaction aTrans,
			string aDbName, string aUserID, string aPassword)
		{
			try
			{
				IdLibrary.TriResult result;
				// aTableName is inserted into the statement as is. The column order here matches
				// the SELECT list in SqlOpen and the ordinals used in SqlRead, so the three must
				// change together. Each ID column defaults to NEWID() when an insert omits it.
				string command = "CREATE TABLE " + aTableName + "("
					+ "UpperID UNIQUEIDENTIFIER DEFAULT NEWID(), LowerID UNIQUEIDENTIFIER DEFAULT NEWID(), RequestID UNIQUEIDENTIFIER DEFAULT NEWID(), MondayHours int, TuesdayHours int, WednesdayHours int, ThursdayHours int, FridayHours int"
					+ ")";

				result = IdLibrary.RunSqlNonQuery(command,aConnection,aTrans,aDbName,aUserID,aPassword);
				logger.Trace("CreateTable: RunSql returned " + result);
				// Both branches return the RunSqlNonQuery result unchanged.
				if(result == IdLibrary.TriResult.FAIL)
					return(result);

				return(result);
			}
			catch (Exception ex)
			{
				logger.Error("CreateTable: Got ex: " + ex);
				return(IdLibrary.TriResult.FAIL);
			}
		}

		/// <summary>
		/// The same forwarding pattern as CreateTable: null connection and transaction with the
		/// IdLibrary defaults.
		/// </summary>
		public static IdLibrary.TriResult DropTable(string aTableName)
		{
			return(DropTable(aTableName,null,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				IdLibrary.DEFT_USERPASSWORD));
		}

		public static IdLibrary.TriResult DropTable(string aTableName, SqlConnection aConnection)
		{
			if(null==aConnection)
			{
				logger.Error("CreateTable: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(DropTable(aTableName,aConnection,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		/// <summary>
		/// Both the connection and the transaction must be non-null, or the method returns FAIL
		/// without any database call.
		/// </summary>
		public static IdLibrary.TriResult DropTable(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			if(null==aConnection)
			{
				logger.Error("DropTable: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			if(null==aTrans)
			{
				logger.Error("DropTable: Null transaction not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(DropTable(aTableName,aConnection,aTrans,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		public static IdLibrary.TriResult DropTable(string aTableName, string aDbName, string aUserID, string aPassword)
		{
			return(DropTable(aTableName,null,null,aDbName,aUserID,aPassword));
		}

		public static IdLibrary.TriResult DropTable(string aTableName, 
			SqlConnection aConnection, SqlTransaction aTrans,
			string aDbName, string aUserID, string aPassword)
		{
			try
			{
				IdLibrary.TriResult result;
				// The table is named under the dbo schema, whereas CreateTable uses aTableName
				// without a schema.
				string command = "DROP TABLE dbo." + aTableName;

				result = IdLibrary.RunSqlNonQuery(command,aConnection,aTrans,aDbName,aUserID,aPassword);
				logger.Trace("DropTable: RunSql returned " + result);
				if(result == IdLibrary.TriResult.FAIL)
					return(result);

				return(result);
			}
			catch (Exception ex)
			{
				logger.Error("DropTable: Got ex: " + ex);
				return(IdLibrary.TriResult.FAIL);
			}
		}
#endregion

#region Table Data Modify methods

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
		/// ab'c becomes ab''c. A null value comes back as null, and C# concatenation turns it into
		/// empty text between the quotes.
		/// </summary>
		private static string SqlQuote(string aValue)
		{
			if(null==aValue)
				return(aValue);
			return(aValue.Replace("'", "''"));
		}

		/// <summary>
		/// Inserts this instance's current field values as one new row, using IdLibrary defaults
		/// and no connection.
		/// </summary>
		public IdLibrary.TriResult InsertRecord(string aTableName)
		{
			return(InsertRecord(aTableName,null,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				IdLibrary.DEFT_USERPASSWORD));
		}

		public IdLibrary.TriResult InsertRecord(string aTableName, SqlConnection aConnection)
		{
			if(null==aConnection)
			{
				logger.Error("InsertRecord: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(InsertRecord(aTableName,aConnection,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		/// <summary>
		/// Both the connection and the transaction must be non-null, or the method returns FAIL
		/// without any database call.
		/// </summary>
		public IdLibrary.TriResult InsertRecord(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			if(null==aConnection)
			{
				logger.Error("InsertRecord: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			if(null==aTrans)
			{
				logger.Error("InsertRecord: Null transaction not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(InsertRecord(aTableName,aConnection,aTrans,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		public IdLibrary.TriResult InsertRecord(string aTableName, string aDbName, string aUserID, string aPassword)
		{
			return(InsertRecord(aTableName,null,null,aDbName,aUserID,aPassword));
		}

		public IdLibrary.TriResult InsertRecord(string aTableName,
			SqlConnection aConnection, SqlTransaction aTrans,
			string aDbName, string aUserID, string aPassword)
		{
			try
			{
				IdLibrary.TriResult result;
				// The IDs go in as quoted strings for SQL Server to convert to uniqueidentifier,
				// and the hours as integer literals. A Reset item therefore produces all-zero GUID
				// strings followed by -1, -1, -1, -1, -1. Column order must stay matched to the
				// Values list.
				string command = "INSERT INTO " + aTableName + " ("
					+ "UpperID, LowerID, RequestID, MondayHours, TuesdayHours, WednesdayHours, ThursdayHours, FridayHours"
					+ ") Values ("
					+ "'" + SqlQuote(mUpperID) + "', '" + SqlQuote(mLowerID) + "', '" + SqlQuote(mRequestID) + "', " + mMondayHours + ", " + mTuesdayHours + ", " + mWednesdayHours + ", " + mThursdayHours + ", " + mFridayHours
					+ ");";

				result = IdLibrary.RunSqlNonQuery(command,aConnection,aTrans,aDbName,aUserID,aPassword);
				logger.Info("InsertRecord:2: RunSqlNonQuery returned " + result);
				// FAIL is logged at Error here in addition to RunSqlNonQuery's own handling; any
				// other result is passed back as is.
				if(result == IdLibrary.TriResult.FAIL)
				{
					logger.Error("InsertRecord: SQL INSERT command failed");
					return(IdLibrary.TriResult.FAIL);
				}
				return(result);
			}
			catch (Exception ex)
			{
				logger.Error("InsertRecord: Got ex: " + ex);
				return(IdLibrary.TriResult.FAIL);
			}
		}

		/// <summary>
		/// Rewrites the row whose LowerID equals this instance's mLowerID, using IdLibrary defaults
		/// and no connection.
		/// </summary>
		public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName)
		{
			return(UpdateRecordByLowerId(aTableName,null,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				IdLibrary.DEFT_USERPASSWORD));
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection)
		{
			if(null==aConnection)
			{
				logger.Error("UpdateRecordByLowerId: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(UpdateRecordByLowerId(aTableName,aConnection,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			if(null==aConnection)
			{
				logger.Error("UpdateRecordByLowerId: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			if(null==aTrans)
			{
				logger.Error("UpdateRecordByLowerId: Null transaction not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(UpdateRecordByLowerId(aTableName,aConnection,aTrans,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD"));
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
		{
			return(UpdateRecordByLowerId(aTableName,null,null,aDbName,aUserID,aPassword));
		}

		public IdLibrary.TriResult UpdateRecordByLowerId(string aTableName, 
			SqlConnection aConnection, SqlTransaction aTrans,
			string aDbName, string aUserID, string aPassword)
		{
			try
			{
				IdLibrary.TriResult result;
				// Every column is rewritten, LowerID included (set to the value it is matched on).
				// Every row whose LowerID equals mLowerID receives the same values.
				string command = "UPDATE " + aTableName + " SET "
					+ "UpperID = '" + SqlQuote(mUpperID) + "', LowerID = '" + SqlQuote(mLowerID) + "', RequestID = '" + SqlQuote(mRequestID) + "', MondayHours = " + mMondayHours + ", TuesdayHours = " + mTuesdayHours + ", WednesdayHours = " + mWednesdayHours + ", ThursdayHours = " + mThursdayHours + ", FridayHours = " + mFridayHours
					+ " WHERE LowerID ="
					+ "'" + SqlQuote(mLowerID) + "'"
					+ ";";

				result = IdLibrary.RunSqlNonQuery(command,aConnection,aTrans,aDbName,aUserID,aPassword);
				logger.Trace("UpdateRecordByLowerId: RunSqlNonQuery returned " + result);
				if(result == IdLibrary.TriResult.FAIL)
				{
					logger.Error("UpdateRecordByLowerId: SQL UPDATE command failed");
					return(IdLibrary.TriResult.FAIL);
				}
				return(result);
			}
			catch (Exception ex)
			{
				logger.Error("UpdateRecordByLowerId: Got ex: " + ex);
				return(IdLibrary.TriResult.FAIL);
			}
		}

		/// <summary>
		/// Forwards with IdLibrary's default credentials and no connection. aWhereClause must be a
		/// complete SQL condition.
		/// </summary>
		public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, string aWhereClause)
		{
			return(DeleteRecordByWhere(aTableName,null,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				IdLibrary.DEFT_USERPASSWORD,
				aWhereClause));
		}

		public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
		{
			if(null==aConnection)
			{
				logger.Error("DeleteRecordByWhere: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(DeleteRecordByWhere(aTableName,aConnection,null,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD",
				aWhereClause));
		}

		/// <summary>
		/// Both the connection and the transaction must be non-null, or the method returns FAIL
		/// without any database call.
		/// </summary>
		public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, SqlConnection aConnection, SqlTransaction aTrans, string aWhereClause)
		{
			if(null==aConnection)
			{
				logger.Error("DeleteRecordByWhere: Null connection not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			if(null==aTrans)
			{
				logger.Error("DeleteRecordByWhere: Null transaction not allowed");
				return(IdLibrary.TriResult.FAIL);
			}
			return(DeleteRecordByWhere(aTableName,aConnection,aTrans,
				IdLibrary.DEFT_DBNAME,
				IdLibrary.DEFT_USERID,
				"CHANGE_ME_PASSWORD",
				aWhereClause));
		}

		public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, string aDbName, string aUserID, string aPassword, string aWhereClause)
		{
			return(DeleteRecordByWhere(aTableName,null,null,aDbName,aUserID,aPassword,aWhereClause));
		}

		public IdLibrary.TriResult DeleteRecordByWhere(string aTableName, 
			SqlConnection aConnection, SqlTransaction aTrans,
			string aDbName, string aUserID, string aPassword, 
			string aWhereClause)
		{
			try
			{
				IdLibrary.TriResult result;
				// aWhereClause is inserted verbatim with no quoting, so callers must quote any
				// literals themselves, as the DeleteRecordByLowerId overloads do with SqlQuote.
				string command = "DELETE FROM " + aTableName + " WHERE " + aWhereClause + ";";

				result = IdLibrary.RunSqlNonQuery(command,aConnection,aTrans,aDbName,aUserID,aPassword);
				// A FAIL from RunSqlNonQuery is logged and returned; other results are logged at
				// Trace and returned unchanged.
				if(result == IdLibrary.TriResult.FAIL)
				{
					logger.Error("DeleteRecordByWhere: RunSqlNonQuery failed");
					return(IdLibrary.TriResult.FAIL);
				}

				logger.Trace("DeleteRecordByWhere: RunSql returned " + result);
				return(result);
			}
			catch (Exception ex)
			{
				logger.Error("DeleteRecordByWhere: Got ex: " + ex);
				return(IdLibrary.TriResult.FAIL);
			}
		}

		/// <summary>
		/// Each DeleteRecordByLowerId overload builds a LowerID condition from mLowerID and
		/// forwards to the matching DeleteRecordByWhere form, which applies the null checks.
		/// </summary>
		public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName)
		{
			return(DeleteRecordByWhere(aTableName,"LowerID = '" + SqlQuote(mLowerID) + "'"));
		}
		public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection)
		{
			return(DeleteRecordByWhere(aTableName,aConnection,"LowerID = '" + SqlQuote(mLowerID) + "'"));
		}
		public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, SqlConnection aConnection, SqlTransaction aTrans)
		{
			return(DeleteRecordByWhere(aTableName,aConnection,aTrans,"LowerID = '" + SqlQuote(mLowerID) + "'"));
		}
		/// <summary>
		/// This overload goes through the string-credentials form of DeleteRecordByWhere, so it
		/// passes no connection.
		/// </summary>
		public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName, string aDbName, string aUserID, string aPassword)
		{
			return(DeleteRecordByWhere(aTableName,aDbName,aUserID,aPassword,
				"LowerID = '" + SqlQuote(mLowerID) + "'"));
		}
		public IdLibrary.TriResult DeleteRecordByLowerId(string aTableName,
			SqlConnection aConnection, SqlTransaction aTrans,
			string aDbName, string aUserID, string aPassword)
		{
			return(DeleteRecordByWhere(aTableName,aConnection,aTrans,aDbName,aUserID,aPassword,
				"LowerID = '" + SqlQuote(mLowerID) + "'"));
		}
#endregion

#region Database Querying Methods

		/// <summary>
		/// On success the caller owns the returned open reader and must close it. No transaction is
		/// attached to the command, so calling this while a local transaction on aConnection is
		/// pending makes ExecuteReader throw, which is logged here and returns null.
		/// </summary>
		public SqlDataReader SqlOpen(string aTableName, SqlConnection aConnection, string aWhereClause)
		{
			SqlDataReader myReader = null;

			try
			{
				// aWhereClause is used verbatim. The column list must stay in the order SqlRead
				// reads by ordinal.
				string command = "SELECT "
					+ "UpperID, LowerID, RequestID, MondayHours, TuesdayHours, WednesdayHours, ThursdayHours, FridayHours"
					+ " FROM " + aTableName + " WHERE " + aWhereClause + ";";

				logger.Info("SqlOpen: command=[" + command + "]");

				SqlCommand myCommand = new SqlCommand(command,aConnection);
				myReader = myCommand.ExecuteReader();

				return(myReader);
			}
			catch (Exception ex)
			{
				logger.Error("SqlOpen: Got ex: " + ex);
				// myReader is only set once ExecuteReader succeeds, so after a failure this test
				// normally finds it null.
				if((null!=myReader)&&(!myReader.IsClosed))
					myReader.Close();
				return(null);
			}
		}

		/// <summary>
		/// Advances the reader by one row and copies that row into this instance. It returns
		/// NOTFOUND with fields unchanged when no row remains, and SUCCESS with the reader still
		/// open otherwise.
		/// </summary>
		public IdLibrary.TriResult SqlRead(SqlDataReader myReader)
		{
			try
			{
				bool hasRow;
				hasRow = myReader.Read();
				if(false == hasRow)
					return(IdLibrary.TriResult.NOTFOUND);

				// UpperID, LowerID, RequestID, MondayHours, TuesdayHours, WednesdayHours, ThursdayHours, FridayHours

				mUpperID = myReader.GetGuid(0).ToString();
				mLowerID = myReader.GetGuid(1).ToString();
				mRequestID = myReader.GetGuid(2).ToString();
				mMondayHours = myReader.GetInt32(3);
				mTuesdayHours = myReader.GetInt32(4);
				mWednesdayHours = myReader.GetInt32(5);
				mThursdayHours = myReader.GetInt32(6);
				mFridayHours = myReader.GetInt32(7);

				return(IdLibrary.TriResult.SUCCESS);
			}
			catch (Exception ex)
			{
				// If a later column throws, the fields before it have already been overwritten, so
				// the instance may hold a mix of old and new values.
				logger.Error("SqlRead: Got ex: " + ex);
				if(null!=myReader && !myReader.IsClosed)
					myReader.Close();
				return(IdLibrary.TriResult.FAIL);
			}
		}

		/// <summary>
		/// Selects the row whose LowerID equals this instance's current mLowerID. Callers set
		/// LowerIDValue or the field first, as TestDatabase does.
		/// </summary>
		public IdLibrary.TriResult SqlSelectByLowerId(string aTableName, SqlConnection aConnection)
		{
			return(SqlSelectByWhere(aTableName, aConnection, "LowerID = '" + SqlQuote(mLowerID) + "'"));
		}

		/// <summary>
		/// Loads at most the first matching row; the reader is closed after one SqlRead, so other
		/// matching rows are ignored.
		/// </summary>
		public IdLibrary.TriResult SqlSelectByWhere(string aTableName, SqlConnection aConnection, string aWhereClause)
		{
			SqlDataReader myReader = null;

			try
			{
				IdLibrary.TriResult tr;

				myReader = SqlOpen(aTableName, aConnection, aWhereClause);
				if(null==myReader)
					return(IdLibrary.TriResult.FAIL);

				tr = SqlRead(myReader);
				// The reader is closed before SqlSelectSubrecords runs, so the connection has no
				// open reader when later commands are issued on it.
				if(null!=myReader && !myReader.IsClosed)
					myReader.Close();
				// NOTFOUND and FAIL from SqlRead are returned directly; only SUCCESS goes on to
				// the subrecord step.
				if(tr != IdLibrary.TriResult.SUCCESS)
					return(tr);

				return(SqlSelectSubrecords(aConnection));
			}
			catch (Exception ex)
			{
				logger.Error("SqlSelectByWhere: Got ex: " + ex);
				if(null!=myReader && !myReader.IsClosed)
					myReader.Close();
				return(IdLibrary.TriResult.FAIL);
			}
		}
#endregion

#region Subrecords

		/// <summary>
		/// Returns SUCCESS without using aConnection, so SqlSelectByWhere ends with SqlRead's
		/// result.
		/// </summary>
		public IdLibrary.TriResult SqlSelectSubrecords(SqlConnection aConnection)
		{
			try
			{
				return(IdLibrary.TriResult.SUCCESS);
			}
			catch (Exception ex)
			{
				logger.Error("SqlSelectSubrecords: Got ex: " + ex);
				return(IdLibrary.TriResult.FAIL);
			}
		}
#endregion

		// Database tests

		public static bool TestDatabase(bool aDeleteAtEnd, string aDbName, string aUserID, string aPassword)
		{
			// Runs, in order: build a sample, open a connection, drop and recreate the table,
			// check that no row exists, insert and re-read it, update and re-read it, and
			// optionally delete the row and drop the table. Every return after the connection
			// opens closes it.
			IdLibrary.TriResult tr;
			SqlConnection myConnection = null;
			SqlTransaction myTrans = null;
			AuthorizedHoursItem fi1, fi2;
			string whereClause;
			string upperID = Guid.NewGuid().ToString();

			logger.Info("");
			logger.Info("TestDatabase:1:");
			try
			{
				fi1 = BuildSample(upperID, 1);
				fi1.Logit(NLog.LogLevel.Info,"","TestDatabase: Sample record:");
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabase: Build sample record test got ex: " + ex);
				return(false);
			}

			logger.Info("TestDatabase:2: Testing OpenDb");
			try
			{
				// Opens the connection through IdLibrary with a null first argument and the
				// caller's credentials; a null result ends the test.
				myConnection = IdLibrary.OpenDbConnection(null,aDbName,aUserID,aPassword);
				if(null == myConnection)
				{
					logger.Error("TestDatabase: Can't open connection to database '" + aDbName + "'");
					return(false);
				}
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabase: Open test got ex: " + ex);
				return(false);
			}

			logger.Info("TestDatabase:3: Testing initial DropTable");
			try
			{
				myTrans = myConnection.BeginTransaction();
				// The table may not exist yet, so an error result from this first drop is logged
				// and ignored, and the transaction is still committed.
				tr = DropTable("AuthorizedHoursItem", myConnection, myTrans);
				if(IdLibrary.AnyIdError(tr))
				{
					logger.Info("TestDatabase: Initial drop of 'AuthorizedHoursItem' returned " + tr + ", ignore");
				}
				else
				{
					logger.Info("TestDatabase: Initial drop of 'AuthorizedHoursItem' returned " + tr);
				}
				myTrans.Commit();
				myTrans = null;
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabase: DropTable test got ex: " + ex);
				if(null!=myTrans)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				myConnection.Close();
				return(false);
			}

			logger.Info("TestDatabase:4: Testing CreateTable");
			try
			{
				myTrans = myConnection.BeginTransaction();
				// Creation must succeed. When AnyIdError flags the result, the transaction is
				// rolled back and the test stops.
				tr = CreateTable("AuthorizedHoursItem", myConnection, myTrans);
				logger.Info("TestDatabase: CreateTable test returned " + tr);
				if(IdLibrary.AnyIdError(tr))
				{
					logger.Info("TestDatabase: Create of 'AuthorizedHoursItem' failed (Cnt=" + tr + ")");
					myTrans.Rollback();
					myTrans = null;
					myConnection.Close();
					return(false);
				}
				logger.Info("TestDatabase: Create of 'AuthorizedHoursItem' success");
				myTrans.Commit();
				myTrans = null;
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabase: CreateTable test got ex: " + ex);
				if(null!=myTrans)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				myConnection.Close();
				return(false);
			}

			logger.Info("TestDatabase:5: Testing InsertRecord");
			try
			{
				// fi2 gets only fi1's LowerID. The select runs outside any transaction, since no
				// transaction is pending at this point.
				fi2 = new AuthorizedHoursItem();
				fi2.mLowerID = fi1.mLowerID;
				tr = fi2.SqlSelectByLowerId("AuthorizedHoursItem", myConnection);
				logger.Info("TestDatabase:5.1: SqlSelectByLowerId returned " + tr);
				// Anything other than NOTFOUND stops the test, FAIL included, so a lookup error is
				// treated the same as a duplicate row.
				if(tr != IdLibrary.TriResult.NOTFOUND)
				{
					logger.Info("TestDatabase:5.2: Already a " + fi1.mLowerID + " record in db. Insert will fail");
					myConnection.Close();
					return(false);
				}

				myTrans = myConnection.BeginTransaction();

				tr = fi1.InsertRecord("AuthorizedHoursItem",myConnection, myTrans);
				if(IdLibrary.AnyIdError(tr))
				{
					logger.Info("TestDatabase: Insert record 1 for 'AuthorizedHoursItem' failed (Cnt=" + tr + ")");
					myTrans.Rollback();
					myTrans = null;
					myConnection.Close();
					return(false);
				}

				myTrans.Commit();
				myTrans = null;

				fi2 = new AuthorizedHoursItem();
				fi2.mLowerID = fi1.mLowerID;
				// Re-reads the committed row into a fresh object to check that the insert
				// persisted.
				tr = fi2.SqlSelectByLowerId("AuthorizedHoursItem", myConnection);
				if(tr != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabase:5.4: Failed to get " + fi1.mLowerID + " record from db.");
					myConnection.Close();
					return(false);
				}
				fi2.Logit(NLog.LogLevel.Info,"","TestDatabase: After insert:");
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabase: InsertRecord test got ex: " + ex);
				if(null!=myTrans)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				myConnection.Close();
				return(false);
			}

			logger.Info("TestDatabase:6: Testing UpdateRecordbyLowerId");
			try
			{
				// Built from fi1's LowerID, which UpdateSample leaves unchanged, so the same
				// condition finds the row after the update and is reused for the final delete.
				whereClause = "LowerID = '" + fi1.mLowerID + "'";

				if(false==fi1.UpdateSample())
				{
					logger.Info("TestDatabase: Update Sample for 'AuthorizedHoursItem' failed ");
					myConnection.Close();
					return(false);
				}
				fi1.Logit(NLog.LogLevel.Info,"","TestDatabase: After update sample:");

				myTrans = myConnection.BeginTransaction();

				tr = fi1.UpdateRecordByLowerId("AuthorizedHoursItem",myConnection, myTrans);
				// Unlike the insert step, this requires exactly SUCCESS rather than the absence of
				// an AnyIdError result.
				if(tr != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabase: Update record 1 for 'AuthorizedHoursItem' failed (Cnt=" + tr + ")");
					myTrans.Rollback();
					myConnection.Close();
					return(false);
				}

				myTrans.Commit();
				myTrans = null;

				fi2 = new AuthorizedHoursItem();
				fi2.mLowerID = fi1.mLowerID;
				// Reads the row through SqlSelectByWhere with the prebuilt condition, which also
				// covers the path that does not go through SqlSelectByLowerId.
				tr = fi2.SqlSelectByWhere("AuthorizedHoursItem", myConnection, whereClause);
				if(tr != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabase:6.4: Failed to get " + fi1.mLowerID + " record from db.");
					myConnection.Close();
					return(false);
				}
				fi2.Logit(NLog.LogLevel.Info,"","TestDatabase: After update:");
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabase: UpdateRecord test got ex: " + ex);
				if(null!=myTrans)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				myConnection.Close();
				return(false);
			}

			// When aDeleteAtEnd is false, the table and row are left in the database for
			// inspection.
			if(aDeleteAtEnd)
			{
				if(false == TestDatabaseFinalRecordDelete(myConnection, fi1, whereClause))
				{
					logger.Info("TestDatabase: TestDatabaseFinalRecordDelete() failed");
					myConnection.Close();
					return(false);
				}

				if(false == TestDatabaseDropTable(myConnection))
				{
					logger.Info("TestDatabase: TestDatabaseDropTable() failed");
					myConnection.Close();
					return(false);
				}
			}

			logger.Info("TestDatabase: tests completed successfully");
			myConnection.Close();
			return(true);
		}
	
		/// <summary>
		/// Uses the caller's open connection and does not close it. Returns true only if the delete
		/// returns SUCCESS and a later select by the same condition returns NOTFOUND.
		/// </summary>
		public static bool TestDatabaseFinalRecordDelete(SqlConnection myConnection, 
			AuthorizedHoursItem fi1, string whereClause)
		{
			IdLibrary.TriResult tr;
			AuthorizedHoursItem fi2;
			SqlTransaction myTrans = null;

			logger.Info("TestDatabaseFinalRecordDelete:1: Testing DeleteRecordByWhere");
			try
			{
				myTrans = myConnection.BeginTransaction();

				tr = fi1.DeleteRecordByWhere("AuthorizedHoursItem",myConnection, myTrans,
					whereClause);
				if(tr != IdLibrary.TriResult.SUCCESS)
				{
					logger.Info("TestDatabaseFinalTableDelete: Delete record for 'AuthorizedHoursItem' failed (Cnt=" + tr + ")");
					if(null!=myTrans)
					{
						myTrans.Rollback();
						myTrans = null;
					}
					return(false);
				}

				myTrans.Commit();
				myTrans = null;

				fi2 = new AuthorizedHoursItem();
				fi2.mLowerID = fi1.mLowerID;
				// Runs after the commit, since SqlOpen attaches no transaction to its command.
				tr = fi2.SqlSelectByWhere("AuthorizedHoursItem", myConnection,
					whereClause);
				// Any result other than NOTFOUND counts as failure, FAIL included, and fi2 is
				// logged at Error level.
				if(tr != IdLibrary.TriResult.NOTFOUND)
				{
					fi2.Logit(NLog.LogLevel.Error,"","TestDatabaseFinalRecordDelete: Record was supposed to be deleted:");
					return(false);
				}
				return(true);
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabaseFinalRecordDelete: DeleteRecordByWhere test got ex: " + ex);
				if(null!=myTrans)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				return(false);
			}
		}

		/// <summary>
		/// Unlike the first drop in TestDatabase, this final drop must return SUCCESS. Otherwise it
		/// is rolled back and the method returns false; the connection stays open for the caller to
		/// close.
		/// </summary>
		public static bool TestDatabaseDropTable(SqlConnection myConnection)
		{
			IdLibrary.TriResult tr;
			SqlTransaction myTrans = null;

			logger.Info("TestDatabaseDropTable:1: Testing final DropTable");
			try
			{
				myTrans = myConnection.BeginTransaction();
				tr = DropTable("AuthorizedHoursItem", myConnection, myTrans);
				if(IdLibrary.TriResult.SUCCESS != tr)
				{
					logger.Info("TestDatabaseDropTable: Final drop of 'AuthorizedHoursItem' returned " + tr + ", returning false");
					if(null!=myTrans)
					{
						myTrans.Rollback();
						myTrans = null;
					}
					return(false);
				}
				logger.Info("TestDatabaseDropTable: test completed successfully");
				myTrans.Commit();
				myTrans = null;
				return(true);
			}
			catch (Exception ex)
			{
				logger.Error("TestDatabaseDropTable: got ex: " + ex);
				if(null!=myTrans)
				{
					myTrans.Rollback();
					myTrans = null;
				}
				return(false);
			}
		}
	}
}
