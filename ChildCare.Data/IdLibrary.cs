/*
 * Gathers static helpers for working with a SQL Server database: opening connections with fallback
 * values, running non-query commands and checking their results. Each RunSqlNonQuery overload
 * fills in defaults and passes everything to the six-argument form. That form either borrows the
 * caller's connection and optional transaction, or opens its own through OpenDbConnection and
 * closes it afterward. Outcomes come back as TriResult values instead of exceptions, and
 * AnyIdError reduces them to a yes or no. The default database and user are constants, while the
 * default password is read from the library's own config file once, when the class is first used.
 */
using System ;
using System.IO ;
using System.Text ;
using System.Xml.Serialization ;
using System.Data.SqlClient ;
using System.Configuration ;
using NLog ;

namespace ChildCare
{
    /// <summary>A class to hold several "global functions"</summary>
    [Serializable]
    public class IdLibrary
    {
        public static string CLASS_NAME = typeof(IdLibrary).ToString() ;

        /// <summary>To open a standard class logger</summary>

        private static Logger logger = LogManager.GetCurrentClassLogger() ;

        /// <summary>
        /// Default database and user, used by the overloads that take no credentials.
        /// </summary>
        public const string DEFT_DBNAME  = "OfficeDemo" ;
        public const string DEFT_USERID  = "OfficeDemoUser" ;
        // The password is a setting, not part of the build: DbPassword in ChildCare.Data.dll.config
        // beside this library.
        public static readonly string DEFT_USERPASSWORD = ConfigurationManager.OpenExeConfiguration(
            typeof(IdLibrary).Assembly.Location).AppSettings.Settings["DbPassword"]?.Value ;

        #region General functions

        /// <summary>
        /// NOTFOUND counts as an error just like FAIL: any result other than SUCCESS returns true.
        /// </summary>
        public static bool AnyIdError( TriResult aResult)
        {
            if ( aResult != TriResult.SUCCESS)
                return true ;

            return false ;
        }

        /// <summary>
        /// Gives the T-SQL bit literal for a bool, for building command text.
        /// </summary>
        public static string BoolToBit(bool aValue)
        {
            if ( aValue)
                return "1" ;
            else
                return "0" ;
        }

        /// <summary>
        /// Returns an open connection, or null if building or opening it throws. The caller owns
        /// the returned connection and must close it. A null source falls back to the local
        /// SQLExpress instance.
        /// </summary>
        public static SqlConnection OpenDbConnection( string aSourceName, string aDbName,
                                                      string aUserID, string aPassword)
        {
            try
            {
                logger.Info("OpenDbConnection:1: aSourceName='" + aSourceName + "', aDbName='" + aDbName + "'") ;

                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder() ;

                if ( aSourceName == null)
                    builder.DataSource = "localhost\\SQLExpress" ;
                else
                    builder.DataSource = aSourceName ;

                builder.InitialCatalog = aDbName ;

                if ( aUserID == null)
                    builder.UserID = DEFT_USERID ;
                else
                    builder.UserID = aUserID ;

                // The password default depends on the user ID, not on the password. A null user
                // takes both defaults, while a given user keeps whatever password is passed, even
                // null.
                if ( aUserID == null)
                    builder.Password = DEFT_USERPASSWORD ;
                else
                    builder.Password = aPassword ;

                SqlConnection sqlConn = new SqlConnection( builder.ConnectionString) ;

                sqlConn.Open() ;

                return sqlConn ;
            }
            catch ( Exception ex)
            {
                logger.Error("OpenDbConnection: Got ex: " + ex) ;

                return null ;
            }
        }

        public static TriResult RunSqlNonQuery( string aCommand, string aDbName, string aUserID,
                                                string aPassword)
        {
            // Opens and closes its own connection on the default source.
            return RunSqlNonQuery( aCommand, null, null, aDbName, aUserID, aPassword) ;
        }

        public static TriResult RunSqlNonQuery( string aCommand)
        {
            // Uses the default database and credentials on a connection opened and closed for this
            // one command.
            return RunSqlNonQuery( aCommand, null, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD) ;
        }

        public static TriResult RunSqlNonQuery( string aCommand, SqlConnection aConnection)
        {
            if ( aConnection == null)
            {
                logger.Error("RunSqlNonQuery: Null connection not allowed") ;
                return TriResult.FAIL ;
            }

            // Because a connection is supplied, the database and credential arguments are never
            // read, so these defaults have no effect.
            return RunSqlNonQuery( aCommand, aConnection, null, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD) ;
        }

        public static TriResult RunSqlNonQuery( string aCommand, SqlConnection aConnection, SqlTransaction aTrans)
        {
            if ( aConnection == null)
            {
                logger.Error("RunSqlNonQuery: Null connection not allowed") ;
                return TriResult.FAIL ;
            }

            // This overload requires a transaction; the two-argument form runs without one.
            if ( aTrans == null)
            {
                logger.Error("RunSqlNonQuery: Null transaction not allowed") ;
                return TriResult.FAIL ;
            }

            return RunSqlNonQuery( aCommand, aConnection, aTrans, DEFT_DBNAME, DEFT_USERID, DEFT_USERPASSWORD) ;
        }

        /// <summary>
        /// aConnection decides ownership: a connection opened here is closed here on both success
        /// and failure, while a borrowed one stays open for the caller. The affected row count is
        /// only logged, so a command touching zero rows still returns SUCCESS.
        /// </summary>
        public static TriResult RunSqlNonQuery( String aCommand, SqlConnection aConnection, SqlTransaction aTrans,
                                                string aDbName, string aUserID, string aPassword)
        {
            SqlConnection conn  = null ;

            try
            {
                logger.Trace("RunSqlNonQuery:1: aCommand='" + aCommand + "'") ;

                if ( aConnection != null)
                    conn = aConnection ;
                else
                    conn = OpenDbConnection( null, aDbName, aUserID, aPassword) ;

                if ( conn == null)
                    return TriResult.FAIL ;

                SqlCommand cmd ;
                if ( aTrans != null)
                    cmd = new SqlCommand( aCommand, conn, aTrans) ;
                else
                    cmd = new SqlCommand( aCommand, conn) ;

                int rows = cmd.ExecuteNonQuery();

                if ( aConnection == null)
                    conn.Close() ;

                logger.Info("RunSqlNonQuery:3: aCommand='" + aCommand + "', returned cnt=" + rows) ;

                return TriResult.SUCCESS ;
            }
            catch ( Exception ex)
            {
                TriResult result ;

                // An error whose message says an object does not exist maps to NOTFOUND instead of
                // FAIL, so callers can tell it apart from other failures.
                if ( ex.Message.Contains("because it does not exist"))
                {
                    logger.Info("RunSqlNonQuery: Got ex: " + ex.Message + ", returning NOTFOUND") ;
                    result = TriResult.NOTFOUND ;
                }
                else
                {
                    logger.Error("RunSqlNonQuery: Got ex: " + ex.Message + ", returning FAIL") ;
                    result = TriResult.FAIL ;
                }

                logger.Info("RunSqlNonQuery: aCommand was'" + aCommand + "'") ;

                // Closes only a connection this method owns, and only if opening it succeeded.
                if ( aConnection == null)
                    if ( conn != null)
                        conn.Close() ;

                return( result) ;
            }
        }

        /// <summary>
        /// A StringWriter that reports UTF-8, so XML serialized into it declares utf-8 instead of
        /// the UTF-16 that StringWriter reports by default.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get
                {
                    return Encoding.UTF8;
                }
            }
        }

        /// <summary>Return TRUE if aLevel is within the confines of logLevel
        ///          Useful if some extraordinary processing is needed to create a message to be logged
        ///          Prevents unnecessary processing if the message would not be logged</summary>
        /// <param name="aLevel"></param>
        public static bool WithinLoggerLevel( NLog.LogLevel aLevel)
        {
            // Tests each of the six named levels against the logger in turn. Any other level, such
            // as Off, falls through to false.
            if (  aLevel == LogLevel.Trace && logger.IsTraceEnabled)
                return true ;

            if (  aLevel == LogLevel.Debug && logger.IsDebugEnabled)
                return true ;

            if (  aLevel == LogLevel.Info && logger.IsInfoEnabled)
                return true ;

            if (  aLevel == LogLevel.Warn && logger.IsWarnEnabled)
                return true ;

            if (  aLevel == LogLevel.Error && logger.IsErrorEnabled)
                return true ;

            if (  aLevel == LogLevel.Fatal && logger.IsFatalEnabled)
                return true ;

            return false ;
        }

        /// <summary>
        /// The three outcomes RunSqlNonQuery can return.
        /// </summary>
        public enum TriResult { SUCCESS, NOTFOUND, FAIL } ;
        #endregion General functions
    }
}
