/*
 * Tests that drive a ParentHoursEditor window as a user would: they set text on controls found by
 * name, click buttons and read back the status label and field texts. xUnit builds a new class
 * instance for each test, so every test gets its own freshly shown editor, which Dispose closes
 * afterwards. Tests that touch records first drop and recreate the ParentHours table through
 * FreshTable, so rows left by earlier tests cannot affect lookups. Add is the shared way to put
 * one known record in place.
 */
using System;
using System.Windows.Forms;
using Xunit;
using TriResult = ChildCare.IdLibrary.TriResult;

namespace ChildCare.Tests
{
    // The Parent Hours editor's jobs, through its window (under Xvfb) and the SQL Server stand-in.
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Status label text that every successful button action is expected to leave.
        /// </summary>
        const string Ok = "Operation successful";
        readonly ParentHoursEditor editor = new ParentHoursEditor();

        public EditorTests()
        {
            editor.Show();
        }

        public void Dispose()
        {
            editor.Close();
            editor.Dispose();
        }

        /// <summary>
        /// Searches nested containers too; indexing [0] throws if no control has that name, which
        /// fails the test.
        /// </summary>
        Control Get(string name) { return editor.Controls.Find(name, true)[0]; }

        void Type(string box, string text) { Get(box).Text = text; }

        string Text(string name) { return Get(name).Text; }

        /// <summary>
        /// PerformClick runs the button's click handling before returning, so the status text read
        /// next is the message this click produced.
        /// </summary>
        string Click(string button)
        {
            ((Button)Get(button)).PerformClick();
            return Text("StatusLabel");
        }

        static void FreshTable()
        {
            // The drop's result is ignored so setup works whether or not the table exists; only
            // the create must succeed.
            ParentHoursItem.DropTable("ParentHours");
            Assert.Equal(TriResult.SUCCESS, ParentHoursItem.CreateTable("ParentHours"));
        }

        // Adds a record through the window and gives its Rec ID.
        string Add(string vendor, string claimId)
        {
            Type("VendorBox", vendor);
            Type("ClaimIdBox", claimId);
            Type("WeekEndingSaturday", "2026-12-12");
            Type("RateBox", "25");
            Assert.Equal(Ok, Click("AddButton"));
            Guid id;
            // Guid.ToString gives the lowercase hyphenated form, so the returned id may differ in
            // letter case from the box text.
            Assert.True(Guid.TryParse(Text("RecIdBox"), out id));
            return id.ToString();
        }

        [Fact]
        public void CreateTable_ThenDestroyTable()
        {
            // Dropping first means the first create meets no table; the repeated create and
            // destroy clicks then check the error messages for doing each twice.
            ParentHoursItem.DropTable("ParentHours");
            Assert.Equal(Ok, Click("CreateTableButton"));
            Assert.Equal("Create Table Error: Maybe need to delete table first?", Click("CreateTableButton"));
            Assert.Equal(Ok, Click("DestroyTableButton"));
            Assert.Equal("Delete Table Error: Maybe need to create table first?", Click("DestroyTableButton"));
        }

        [Fact]
        public void Add_ShowsTheNewRecIdAndStoresTheRecord()
        {
            FreshTable();
            string id = Add("Sunny Days", "CL-1");
            // Reads the row straight from the database with the default connection values,
            // bypassing the window, to prove the record was really stored.
            var stored = new ParentHoursItem { LowerIDValue = id };
            using (var conn = IdLibrary.OpenDbConnection(null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD))
                Assert.Equal(TriResult.SUCCESS, stored.SqlSelectByLowerId("ParentHours", conn));
            // Joining the four values with pipes checks them all in one assertion and shows every
            // mismatch together.
            Assert.Equal("Sunny Days|CL-1|2026-12-12|25", stored.VendorValue + "|" + stored.ClaimIDValue + "|" + stored.WeekEndSaturdayValue + "|" + stored.RateValue);
        }

        [Fact]
        public void FindRecId_AndFindClaimId_FillTheFields()
        {
            FreshTable();
            string id = Add("Little Steps", "CL-2");
            // Clearing first means the find itself must refill every field.
            Click("ClearButton");

            Type("FindRecIdBox", id);
            Assert.Equal(Ok, Click("FindRecIdButton"));
            Assert.Equal(new[] { id, "Little Steps", "CL-2", "2026-12-12", "25" },
                new[] { Text("RecIdBox"), Text("VendorBox"), Text("ClaimIdBox"), Text("WeekEndingSaturday"), Text("RateBox") });

            Click("ClearButton");
            Type("FindClaimIdBox", "CL-2");
            Assert.Equal(Ok, Click("FindClaimIdButton"));
            Assert.Equal(id, Text("RecIdBox"));
            Assert.Equal("Little Steps", Text("VendorBox"));

            // A freshly generated Guid will not match any stored Rec ID.
            string unknown = Guid.NewGuid().ToString();
            Type("FindRecIdBox", unknown);
            Assert.Equal("Find Record ID = " + unknown + " failed.", Click("FindRecIdButton"));
            Type("FindClaimIdBox", "no such claim");
            Assert.Equal("Find Claim ID = no such claim failed.", Click("FindClaimIdButton"));
            Type("FindRecIdBox", "");
            Assert.Equal("Find Rec ID has empty search field", Click("FindRecIdButton"));
            Type("FindClaimIdBox", "");
            Assert.Equal("Find Claim ID has empty search field", Click("FindClaimIdButton"));
        }

        [Fact]
        public void Modify_StoresTheChangedFields()
        {
            FreshTable();
            // After Clear the Rec ID box holds no record id, so Modify must refuse even though a
            // vendor was typed.
            Click("ClearButton");
            Type("VendorBox", "Not Stored");
            Assert.Equal("No record to modify", Click("ModifyButton"));

            string id = Add("Old Name", "CL-3");
            Type("VendorBox", "New Name");
            Type("RateBox", "31");
            Assert.Equal(Ok, Click("ModifyButton"));

            Click("ClearButton");
            Type("FindRecIdBox", id);
            Assert.Equal(Ok, Click("FindRecIdButton"));
            Assert.Equal("New Name", Text("VendorBox"));
            Assert.Equal("31", Text("RateBox"));
            // The claim id was not edited, so it must survive the modify unchanged.
            Assert.Equal("CL-3", Text("ClaimIdBox"));
        }

        [Fact]
        public void Delete_RemovesTheRecordAndBlanksTheFields()
        {
            FreshTable();
            Click("ClearButton");
            Assert.Equal("No record to delete", Click("DeleteButton"));

            string id = Add("Going Away", "CL-4");
            Assert.Equal(Ok, Click("DeleteButton"));
            // After a delete the fields return to the same state Clear leaves.
            Assert.Equal("Assigned on Add", Text("RecIdBox"));
            Assert.Equal("", Text("VendorBox"));

            Type("FindRecIdBox", id);
            Assert.Equal("Find Record ID = " + id + " failed.", Click("FindRecIdButton"));
        }

        [Fact]
        public void Clear_BlanksTheFields()
        {
            // No FreshTable here, because Clear only resets the window's fields.
            Type("VendorBox", "v");
            Type("ClaimIdBox", "c");
            Type("WeekEndingSaturday", "w");
            Type("RateBox", "1");
            Click("ClearButton");
            Assert.Equal(new[] { "Assigned on Add", "", "", "", "" },
                new[] { Text("RecIdBox"), Text("VendorBox"), Text("ClaimIdBox"), Text("WeekEndingSaturday"), Text("RateBox") });
        }
    }
}
