/*
 * Runs the data library's table and record jobs through real connections: for each item class,
 * create, insert, select by LowerID and by a WHERE clause, update, delete and drop; for each list
 * class, the same jobs with its items stored alongside. Item jobs take no connection, while
 * selects and all list jobs use one connection from Open. Further tests run every class's
 * TestDatabase, check that the default password appears in neither built assembly, and check a
 * wrong password and a rolled-back insert. Tables have fixed names, so the tests must run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using TriResult = ChildCare.IdLibrary.TriResult;

namespace ChildCare.Tests
{
    // The database jobs of the data library, through the SQL Server of stubs/SqlServer.
    public class DatabaseTests
    {
        static string G() { return Guid.NewGuid().ToString(); }

        /// <summary>
        /// Opens a connection with the library's default database, user and password;
        /// OpenDbConnection gives null on failure, which fails the test here instead of later.
        /// </summary>
        static SqlConnection Open()
        {
            SqlConnection conn = IdLibrary.OpenDbConnection(null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
            Assert.NotNull(conn);
            return conn;
        }

        /// <summary>
        /// Joins the items' ToString texts after sorting them, so two item lists compare equal
        /// whatever order the database returns rows in.
        /// </summary>
        static string Items<T>(List<T> items) { return string.Join("|", items.Select(i => i.ToString()).OrderBy(s => s)); }

        [Fact]
        public void ParentHoursItem_TableAndRecordJobs_ThroughOwnConnections()
        {
            const string table = "TestParentHoursItem";
            // Drops any table left by an earlier failed run; the result is ignored because the
            // table may not exist.
            ParentHoursItem.DropTable(table);
            Assert.Equal(TriResult.SUCCESS, ParentHoursItem.CreateTable(table));
            // The vendor contains an apostrophe, so the insert and the selects must cope with a
            // quote inside a SQL string.
            var item = new ParentHoursItem(G(), G(), "O'Brien Care", "C-1", "2026-12-12", 25);
            // InsertRecord, UpdateRecordByLowerId and DeleteRecordByLowerId get only the table
            // name, as the test's name says they open their own connections, while the selects are
            // given conn.
            Assert.Equal(TriResult.SUCCESS, item.InsertRecord(table));
            using (SqlConnection conn = Open())
            {
                // A fresh object with only LowerID set is filled in by the select, so a matching
                // ToString shows that every column came back.
                var back = new ParentHoursItem { LowerIDValue = item.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal(item.ToString(), back.ToString());

                item.VendorValue = "Changed";
                item.RateValue = 30;
                Assert.Equal(TriResult.SUCCESS, item.UpdateRecordByLowerId(table));
                back = new ParentHoursItem();
                // The WHERE text is passed as written; the unchanged ClaimID finds the updated
                // row, whose values must equal the changed item.
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByWhere(table, conn, "ClaimID = 'C-1'"));
                Assert.Equal(item.ToString(), back.ToString());

                Assert.Equal(TriResult.SUCCESS, item.DeleteRecordByLowerId(table));
                // After the delete, selecting the same LowerID gives NOTFOUND rather than FAIL.
                Assert.Equal(TriResult.NOTFOUND, new ParentHoursItem { LowerIDValue = item.LowerIDValue }.SqlSelectByLowerId(table, conn));
            }
            Assert.Equal(TriResult.SUCCESS, ParentHoursItem.DropTable(table));
            // A second drop of the now missing table must give NOTFOUND, not FAIL.
            Assert.Equal(TriResult.NOTFOUND, ParentHoursItem.DropTable(table));
        }

        [Fact]
        public void ChildHoursItem_TableAndRecordJobs_ThroughOwnConnections()
        {
            const string table = "TestChildHoursItem";
            ChildHoursItem.DropTable(table);
            Assert.Equal(TriResult.SUCCESS, ChildHoursItem.CreateTable(table));
            var item = new ChildHoursItem(G(), G(), G(), 1, 2, 3, 4, 5);
            Assert.Equal(TriResult.SUCCESS, item.InsertRecord(table));
            using (SqlConnection conn = Open())
            {
                var back = new ChildHoursItem { LowerIDValue = item.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal(item.ToString(), back.ToString());

                // The new RequestID is also the WHERE value below, so that select can only find
                // the updated row.
                item.RequestIDValue = G();
                item.FridayHoursValue = 8;
                Assert.Equal(TriResult.SUCCESS, item.UpdateRecordByLowerId(table));
                back = new ChildHoursItem();
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByWhere(table, conn, "RequestID = '" + item.RequestIDValue + "'"));
                Assert.Equal(item.ToString(), back.ToString());

                Assert.Equal(TriResult.SUCCESS, item.DeleteRecordByLowerId(table));
                Assert.Equal(TriResult.NOTFOUND, new ChildHoursItem { LowerIDValue = item.LowerIDValue }.SqlSelectByLowerId(table, conn));
            }
            Assert.Equal(TriResult.SUCCESS, ChildHoursItem.DropTable(table));
            Assert.Equal(TriResult.NOTFOUND, ChildHoursItem.DropTable(table));
        }

        [Fact]
        public void AuthorizedHoursItem_TableAndRecordJobs_ThroughOwnConnections()
        {
            const string table = "TestAuthorizedHoursItem";
            AuthorizedHoursItem.DropTable(table);
            Assert.Equal(TriResult.SUCCESS, AuthorizedHoursItem.CreateTable(table));
            var item = new AuthorizedHoursItem(G(), G(), G(), 6, 7, 8, 9, 10);
            Assert.Equal(TriResult.SUCCESS, item.InsertRecord(table));
            using (SqlConnection conn = Open())
            {
                var back = new AuthorizedHoursItem { LowerIDValue = item.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal(item.ToString(), back.ToString());

                item.MondayHoursValue = 40;
                Assert.Equal(TriResult.SUCCESS, item.UpdateRecordByLowerId(table));
                back = new AuthorizedHoursItem();
                // MondayHours is compared as a number, with no quotes in the WHERE clause.
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByWhere(table, conn, "MondayHours = 40"));
                Assert.Equal(item.ToString(), back.ToString());

                Assert.Equal(TriResult.SUCCESS, item.DeleteRecordByLowerId(table));
                Assert.Equal(TriResult.NOTFOUND, new AuthorizedHoursItem { LowerIDValue = item.LowerIDValue }.SqlSelectByLowerId(table, conn));
            }
            Assert.Equal(TriResult.SUCCESS, AuthorizedHoursItem.DropTable(table));
            Assert.Equal(TriResult.NOTFOUND, AuthorizedHoursItem.DropTable(table));
        }

        [Fact]
        public void ParentHoursList_StoresAndLoadsItsItems()
        {
            const string table = "TestParentHoursList";
            using (SqlConnection conn = Open())
            {
                // The result is ignored: this clears a table left by an earlier run, if there is
                // one.
                ParentHoursList.DropTable(table, conn);
                Assert.Equal(TriResult.SUCCESS, ParentHoursList.CreateTable(table, conn));
                var list = new ParentHoursList(G(), G(), new List<ParentHoursItem>(), 1, "Header");
                list.AddItem(new ParentHoursItem(G(), G(), "V1", "C1", "W1", 1));
                list.AddItem(new ParentHoursItem(G(), G(), "V2", "C2", "W2", 2));
                // The list's InsertRecord runs inside the caller's transaction here, and its rows
                // are kept only once Commit is called.
                SqlTransaction trans = conn.BeginTransaction();
                Assert.Equal(TriResult.SUCCESS, list.InsertRecord(table, conn, trans));
                trans.Commit();

                var back = new ParentHoursList { LowerIDValue = list.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                // The list's own fields come back through ToString, and its items through the
                // sorted comparison.
                Assert.Equal(list.ToString(), back.ToString());
                Assert.Equal(Items(list.TheListValue), Items(back.TheListValue));

                list.HeaderValue = "Changed";
                // A list field and a field of one stored item both change, so
                // UpdateRecordByLowerId must write the items as well as the list row.
                list[1].RateValue = 50;
                Assert.Equal(TriResult.SUCCESS, list.UpdateRecordByLowerId(table, conn));
                back = new ParentHoursList { LowerIDValue = list.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal("Changed", back.HeaderValue);
                Assert.Equal(Items(list.TheListValue), Items(back.TheListValue));

                Assert.Equal(TriResult.SUCCESS, list.DeleteRecordByLowerId(table, conn));
                Assert.Equal(TriResult.NOTFOUND, new ParentHoursList { LowerIDValue = list.LowerIDValue }.SqlSelectByLowerId(table, conn));
                // Deleting the list also removes its items from the item table named after the
                // item class, here ParentHoursItem.
                Assert.Equal(TriResult.NOTFOUND, new ParentHoursItem { LowerIDValue = list[0].LowerIDValue }.SqlSelectByLowerId("ParentHoursItem", conn));

                // A list with no items must still insert and load with SUCCESS.
                var empty = new ParentHoursList(G(), G(), new List<ParentHoursItem>(), 0, "No items");
                Assert.Equal(TriResult.SUCCESS, empty.InsertRecord(table, conn));
                Assert.Equal(TriResult.SUCCESS, new ParentHoursList { LowerIDValue = empty.LowerIDValue }.SqlSelectByLowerId(table, conn));
                Assert.Equal(TriResult.SUCCESS, ParentHoursList.DropTable(table, conn));
            }
        }

        [Fact]
        public void ChildHoursList_StoresAndLoadsItsItems()
        {
            const string table = "TestChildHoursList";
            using (SqlConnection conn = Open())
            {
                ChildHoursList.DropTable(table, conn);
                Assert.Equal(TriResult.SUCCESS, ChildHoursList.CreateTable(table, conn));
                var list = new ChildHoursList(G(), G(), new List<ChildHoursItem>(), 1, "Header");
                list.AddItem(new ChildHoursItem(G(), G(), G(), 1, 2, 3, 4, 5));
                list.AddItem(new ChildHoursItem(G(), G(), G(), 6, 7, 8, 9, 10));
                SqlTransaction trans = conn.BeginTransaction();
                Assert.Equal(TriResult.SUCCESS, list.InsertRecord(table, conn, trans));
                trans.Commit();

                var back = new ChildHoursList { LowerIDValue = list.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal(list.ToString(), back.ToString());
                Assert.Equal(Items(list.TheListValue), Items(back.TheListValue));

                list.HeaderValue = "Changed";
                // The same sequence as the ParentHoursList test, changing the second item's
                // MondayHours.
                list[1].MondayHoursValue = 50;
                Assert.Equal(TriResult.SUCCESS, list.UpdateRecordByLowerId(table, conn));
                back = new ChildHoursList { LowerIDValue = list.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal("Changed", back.HeaderValue);
                Assert.Equal(Items(list.TheListValue), Items(back.TheListValue));

                Assert.Equal(TriResult.SUCCESS, list.DeleteRecordByLowerId(table, conn));
                Assert.Equal(TriResult.NOTFOUND, new ChildHoursList { LowerIDValue = list.LowerIDValue }.SqlSelectByLowerId(table, conn));
                // Items of a ChildHoursList are looked up in the ChildHoursItem table.
                Assert.Equal(TriResult.NOTFOUND, new ChildHoursItem { LowerIDValue = list[0].LowerIDValue }.SqlSelectByLowerId("ChildHoursItem", conn));

                var empty = new ChildHoursList(G(), G(), new List<ChildHoursItem>(), 0, "No items");
                Assert.Equal(TriResult.SUCCESS, empty.InsertRecord(table, conn));
                Assert.Equal(TriResult.SUCCESS, new ChildHoursList { LowerIDValue = empty.LowerIDValue }.SqlSelectByLowerId(table, conn));
                Assert.Equal(TriResult.SUCCESS, ChildHoursList.DropTable(table, conn));
            }
        }

        [Fact]
        public void AuthorizedHoursList_StoresAndLoadsItsItems()
        {
            const string table = "TestAuthorizedHoursList";
            using (SqlConnection conn = Open())
            {
                AuthorizedHoursList.DropTable(table, conn);
                Assert.Equal(TriResult.SUCCESS, AuthorizedHoursList.CreateTable(table, conn));
                var list = new AuthorizedHoursList(G(), G(), new List<AuthorizedHoursItem>(), 1, "Header");
                list.AddItem(new AuthorizedHoursItem(G(), G(), G(), 1, 2, 3, 4, 5));
                list.AddItem(new AuthorizedHoursItem(G(), G(), G(), 6, 7, 8, 9, 10));
                SqlTransaction trans = conn.BeginTransaction();
                Assert.Equal(TriResult.SUCCESS, list.InsertRecord(table, conn, trans));
                trans.Commit();

                var back = new AuthorizedHoursList { LowerIDValue = list.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal(list.ToString(), back.ToString());
                Assert.Equal(Items(list.TheListValue), Items(back.TheListValue));

                list.HeaderValue = "Changed";
                list[1].FridayHoursValue = 50;
                Assert.Equal(TriResult.SUCCESS, list.UpdateRecordByLowerId(table, conn));
                back = new AuthorizedHoursList { LowerIDValue = list.LowerIDValue };
                Assert.Equal(TriResult.SUCCESS, back.SqlSelectByLowerId(table, conn));
                Assert.Equal("Changed", back.HeaderValue);
                Assert.Equal(Items(list.TheListValue), Items(back.TheListValue));

                Assert.Equal(TriResult.SUCCESS, list.DeleteRecordByLowerId(table, conn));
                Assert.Equal(TriResult.NOTFOUND, new AuthorizedHoursList { LowerIDValue = list.LowerIDValue }.SqlSelectByLowerId(table, conn));
                // The deleted list's first item must also be gone from the AuthorizedHoursItem
                // table.
                Assert.Equal(TriResult.NOTFOUND, new AuthorizedHoursItem { LowerIDValue = list[0].LowerIDValue }.SqlSelectByLowerId("AuthorizedHoursItem", conn));

                var empty = new AuthorizedHoursList(G(), G(), new List<AuthorizedHoursItem>(), 0, "No items");
                Assert.Equal(TriResult.SUCCESS, empty.InsertRecord(table, conn));
                Assert.Equal(TriResult.SUCCESS, new AuthorizedHoursList { LowerIDValue = empty.LowerIDValue }.SqlSelectByLowerId(table, conn));
                Assert.Equal(TriResult.SUCCESS, AuthorizedHoursList.DropTable(table, conn));
            }
        }

        [Fact]
        public void TestDatabase_OfEachClass_ReturnsTrue_AlsoTwiceAndAfterALeftItemTable()
        {
            // The library's default database settings, the same ones the example program passes.
            string db = IdLibrary.DEFT_DBNAME, user = IdLibrary.DEFT_USERID, password = IdLibrary.DEFT_USERPASSWORD;
            var classes = new[]
            {
                new Func<bool, bool>[] { d => ParentHoursItem.TestDatabase(d, db, user, password), d => ParentHoursList.TestDatabase(d, db, user, password) },
                new Func<bool, bool>[] { d => ChildHoursItem.TestDatabase(d, db, user, password), d => ChildHoursList.TestDatabase(d, db, user, password) },
                new Func<bool, bool>[] { d => AuthorizedHoursItem.TestDatabase(d, db, user, password), d => AuthorizedHoursList.TestDatabase(d, db, user, password) },
            };
            // Each item class's TestDatabase runs twice with true, to show that a second run copes
            // with what the first left, then once with false; the list's TestDatabase then runs
            // twice with true, which the test's name says follows an item table left behind.
            foreach (Func<bool, bool>[] pair in classes)
            {
                Assert.True(pair[0](true));
                Assert.True(pair[0](true));
                Assert.True(pair[0](false));
                Assert.True(pair[1](true));
                Assert.True(pair[1](true));
            }
        }

        [Fact]
        public void ThePassword_IsASetting_InNoAssembly()
        {
            // Code page 28591 is ISO-8859-1, which maps each byte to one character, so a whole
            // binary file becomes searchable text without losing any byte.
            Encoding latin1 = Encoding.GetEncoding(28591);
            // The password's UTF-16 bytes read as Latin-1 give the pattern that a UTF-16 string
            // literal would leave in an assembly file, one character per byte.
            string password = latin1.GetString(Encoding.Unicode.GetBytes(IdLibrary.DEFT_USERPASSWORD));
            // Checks both the library and the editor assembly; the assembly's name is the failure
            // message.
            foreach (Assembly assembly in new[] { typeof(IdLibrary).Assembly, typeof(ParentHoursEditor).Assembly })
                Assert.False(latin1.GetString(File.ReadAllBytes(assembly.Location)).Contains(password), assembly.GetName().Name);
        }

        [Fact]
        public void WrongPasswordFails_AndARolledBackInsertIsNotThere()
        {
            // A wrong password makes OpenDbConnection give null and RunSqlNonQuery give FAIL,
            // rather than throwing an exception.
            Assert.Null(IdLibrary.OpenDbConnection(null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "wrong"));
            Assert.Equal(TriResult.FAIL, IdLibrary.RunSqlNonQuery("DROP TABLE dbo.Anything", IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, "wrong"));

            const string table = "TestRollback";
            // Starts from a fresh table, dropping one left behind if there is one.
            ParentHoursItem.DropTable(table);
            Assert.Equal(TriResult.SUCCESS, ParentHoursItem.CreateTable(table));
            using (SqlConnection conn = Open())
            {
                var item = new ParentHoursItem(G(), G(), "V", "C", "W", 1);
                SqlTransaction trans = conn.BeginTransaction();
                Assert.Equal(TriResult.SUCCESS, item.InsertRecord(table, conn, trans));
                // Rolling back after a successful insert must leave no row, so the select through
                // the same connection gives NOTFOUND.
                trans.Rollback();
                Assert.Equal(TriResult.NOTFOUND, new ParentHoursItem { LowerIDValue = item.LowerIDValue }.SqlSelectByLowerId(table, conn));
            }
            Assert.Equal(TriResult.SUCCESS, ParentHoursItem.DropTable(table));
        }
    }
}
