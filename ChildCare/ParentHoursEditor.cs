/*
 * Edits rows of a "ParentHours" table through a Windows form: buttons create or drop the table,
 * look up a record by record ID or claim ID, and add, modify or delete the record shown. Each
 * button handler moves data between the text boxes and the shared mItem, then calls
 * OpenTransClose. OpenTransClose opens a connection, optionally begins a transaction, runs
 * DoSqlOperation, and commits or rolls back before closing. Finds replace mItem only on success,
 * while add, modify and delete act on mItem as loaded from the boxes. Record ID text starting with
 * "Assigned" marks that no stored record is on display.
 */
using System;
using System.Data;
using System.Windows.Forms;
using NLog;
using System.Media;
using System.Data.SqlClient;

namespace ChildCare
{
    public partial class ParentHoursEditor : Form
    {
        /// <summary>
        /// Shared by every instance; UpdateStatus logs each status message at Info, and the button
        /// handlers also log their exceptions at Error.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ParentHoursEditor()
        {
            InitializeComponent();
            // mItem is the single record the form edits. After a successful Delete it is replaced
            // the same way, and SetRecordDisplayFieldsToItem shows blanks when its LowerIDValue
            // equals the empty-GUID string.
            mItem = new ParentHoursItem();
        }

        /// <summary>
        /// aBell is passed true for errors and false for success, so a beep marks every reported
        /// failure; the label is updated before the sound plays.
        /// </summary>
        private void UpdateStatus(string aText, bool aBell)
        {
            logger.Info("UpdateStatus:1: Text='" + aText + "', Bell=" + aBell);
            StatusLabel.Text = aText;
            if (aBell) SystemSounds.Beep.Play();
        }

        private void SetRecordDisplayFieldsToBlank()
        {
            // "Assigned on Add" acts as a sentinel: Modify and Delete test StartsWith("Assigned")
            // to refuse work, and LoadItemFromDisplayFields swaps it for a new GUID.
            RecIdBox.Text = "Assigned on Add";
            VendorBox.Text = "";
            ClaimIdBox.Text = "";
            WeekEndingSaturday.Text = "";
            RateBox.Text = "";
        }

        private void SetRecordDisplayFieldsToItem()
        {
            // An item whose ID is the empty GUID is treated as no record, so the form shows the
            // sentinel text and empty fields instead of an all-zero ID.
            if (mItem.LowerIDValue == Guid.Empty.ToString())
            {
                SetRecordDisplayFieldsToBlank();
            }
            else
            {
                RecIdBox.Text = mItem.LowerIDValue;
                VendorBox.Text = mItem.VendorValue;
                ClaimIdBox.Text = mItem.ClaimIDValue;
                WeekEndingSaturday.Text = mItem.WeekEndSaturdayValue;
                RateBox.Text = mItem.RateValue.ToString();
            }
        }

        private void LoadItemFromDisplayFields()
        {
            if (RecIdBox.Text.StartsWith("Assigned")) RecIdBox.Text = Guid.NewGuid().ToString();
            mItem.LowerIDValue = RecIdBox.Text;
            mItem.VendorValue = VendorBox.Text;
            mItem.ClaimIDValue = ClaimIdBox.Text;
            mItem.WeekEndSaturdayValue = WeekEndingSaturday.Text;

            int rate = 0;
            // Only whole numbers parse, so empty text or a value such as "12.50" stores a rate of
            // 0 and no error is reported.
            if (int.TryParse(RateBox.Text, out rate)) mItem.RateValue = rate; else mItem.RateValue = 0;
        }

        private void CreateTableButton_Click(object sender, EventArgs e)
        {
            try
            {
                // OpenTransClose reports its own failures in the status label and returns FAIL
                // instead of throwing, so the fields are blanked whether or not the create
                // succeeded.
                OpenTransClose(TransType.CREATE, "", true);
                SetRecordDisplayFieldsToBlank();
            }
            catch (Exception ex)
            {
                logger.Error("CreateTableButton_Click: got ex: " + ex);
                UpdateStatus($"Create Table: Got ex: {ex.Message}", true);
            }
        }

        private void DestroyTableButton_Click(object sender, EventArgs e)
        {
            try
            {
                OpenTransClose(TransType.DROP, "", true);
                SetRecordDisplayFieldsToBlank();
            }
            catch (Exception ex)
            {
                logger.Error("DestroyTableButton_Click: got ex: " + ex);
                UpdateStatus($"Destroy Table: Got ex: {ex.Message}", true);
            }
        }

        private void FindRecIdButton_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty search field is rejected before any connection is opened.
                if (FindRecIdBox.Text.Length < 1)
                {
                    UpdateStatus("Find Rec ID has empty search field", true);
                    return;
                }
                // Reads run without a transaction. On a failed find mItem is left unchanged, so
                // the next line redisplays the record that was already loaded.
                OpenTransClose(TransType.FIND_RECID, FindRecIdBox.Text, false);
                SetRecordDisplayFieldsToItem();
            }
            catch (Exception ex)
            {
                logger.Error("FindRecIdButton_Click: got ex: " + ex);
                UpdateStatus($"Find Rec ID '{FindRecIdBox.Text}' got ex: {ex.Message}", true);
            }
        }

        private void FindClaimIdButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (FindClaimIdBox.Text.Length < 1)
                {
                    UpdateStatus("Find Claim ID has empty search field", true);
                    return;
                }
                // The claim ID text is quoted and escaped inside DoSqlOperation before it reaches
                // the WHERE clause.
                OpenTransClose(TransType.FIND_CLAIMID, FindClaimIdBox.Text, false);
                SetRecordDisplayFieldsToItem();
            }
            catch (Exception ex)
            {
                logger.Error("FindClaimIdButton_Click: got ex: " + ex);
                UpdateStatus($"Find Claim ID '{FindClaimIdBox.Text}' got ex: {ex.Message}", true);
            }
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            SetRecordDisplayFieldsToBlank();
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Add always replaces the shown ID with a fresh GUID, so adding after a Find
                // inserts a new row with a new ID rather than overwriting the found one.
                RecIdBox.Text = Guid.NewGuid().ToString(); // Temporarily
                LoadItemFromDisplayFields();
                OpenTransClose(TransType.ADD, "", true);
                SetRecordDisplayFieldsToItem();
            }
            catch (Exception ex)
            {
                logger.Error("AddButton_Click: got ex: " + ex);
                UpdateStatus($"Add record got ex: {ex.Message}", true);
            }
        }

        private void ModifyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The sentinel means no record has been found or added yet, so there is no ID to
                // update by.
                if (RecIdBox.Text.StartsWith("Assigned"))
                {
                    UpdateStatus("No record to modify", true);
                    return;
                }
                LoadItemFromDisplayFields();
                OpenTransClose(TransType.MODIFY, "", true);
                SetRecordDisplayFieldsToItem();
            }
            catch (Exception ex)
            {
                logger.Error("ModifyButton_Click: got ex: " + ex);
                UpdateStatus($"Modify record got ex: {ex.Message}", true);
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (RecIdBox.Text.StartsWith("Assigned"))
                {
                    UpdateStatus("No record to delete", true);
                    return;
                }
                LoadItemFromDisplayFields();
                // mItem is replaced only when the delete succeeds. On failure the item built from
                // the boxes stays on display.
                if (OpenTransClose(TransType.DELETE, "", true) == IdLibrary.TriResult.SUCCESS)
                    mItem = new ParentHoursItem();
                SetRecordDisplayFieldsToItem();
            }
            catch (Exception ex)
            {
                logger.Error("DeleteButton_Click: got ex: " + ex);
                UpdateStatus($"Delete record got ex: {ex.Message}", true);
            }
        }

        /// <summary>
        /// INVALID has no case of its own in DoSqlOperation and falls to its default branch.
        /// </summary>
        public enum TransType { CREATE, DROP, FIND_RECID, FIND_CLAIMID, ADD, MODIFY, DELETE, INVALID };
        /// <summary>
        /// Returns SUCCESS only when DoSqlOperation returns true and, if a transaction was used, it
        /// has been committed. Every failure path sets the status label and returns FAIL, and
        /// exceptions are caught rather than passed on.
        /// </summary>
        private IdLibrary.TriResult OpenTransClose(TransType aType, string aArg1, bool aUseTransaction)
        {
            SqlConnection conn = null;
            SqlTransaction trans = null;
            try
            {
                // Uses the library's default database name and credentials. A null connection is
                // reported as an open failure without throwing.
                conn = IdLibrary.OpenDbConnection(null, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
                if (conn == null)
                {
                    UpdateStatus($"{aType} Error: Failed to open database", true);
                    return IdLibrary.TriResult.FAIL;
                }

                if (aUseTransaction)
                    trans = conn.BeginTransaction();

                // aArg1 usually is a Lower ID.
                string message;
                bool result = DoSqlOperation(aType, aArg1, conn, trans, out message);

                // Check for Failure:
                if (!result)
                {
                    // The message from DoSqlOperation is shown with a beep, and any transaction is
                    // rolled back before the connection closes.
                    UpdateStatus(message, true);
                    if (trans != null)
                    {
                        trans.Rollback();
                        trans = null;
                    }
                    conn.Close();
                    conn = null;
                    return IdLibrary.TriResult.FAIL;
                }

                // Success:
                if (trans != null)
                {
                    // trans and conn are set to null after Commit and Close so the catch block and
                    // finally do not act on them again.
                    trans.Commit();
                    trans = null;
                }
                conn.Close();
                conn = null;
                UpdateStatus("Operation successful", false);
                return IdLibrary.TriResult.SUCCESS;
            }
            catch (Exception ex)
            {
                // Exceptions here are logged at Info level. The rollback runs before the close,
                // because a transaction needs its open connection.
                logger.Info("OpenTransClose: Got ex: " + ex);
                UpdateStatus($"Operation got exception: {ex.Message}", true);
                if (trans != null)
                {
                    trans.Rollback();
                    trans = null;
                }
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
                return IdLibrary.TriResult.FAIL;
            }
            finally
            {
                // Closes the connection only if a path left it non-null; every shown path nulls
                // conn after closing it.
                if (conn != null) conn.Close();
            }
        }

        /// <summary>
        /// Maps each TransType to one ParentHoursItem call on the "ParentHours" table and turns its
        /// TriResult into a bool plus a user message. The find cases do not use aTransaction.
        /// </summary>
        private bool DoSqlOperation(TransType aType, string aArg1, SqlConnection aConnection, SqlTransaction aTransaction, out string aMessage)
        {
            bool result = false;
            aMessage = "";
            switch (aType)
            {
                case TransType.CREATE:
                    {
                        IdLibrary.TriResult triResult = ParentHoursItem.CreateTable("ParentHours", aConnection, aTransaction);
                        if (triResult == IdLibrary.TriResult.SUCCESS) result = true; else aMessage = "Create Table Error: Maybe need to delete table first?";
                    }
                    break;
                case TransType.DROP:
                    {
                        IdLibrary.TriResult triResult = ParentHoursItem.DropTable("ParentHours", aConnection, aTransaction);
                        if (triResult == IdLibrary.TriResult.SUCCESS) result = true; else aMessage = "Delete Table Error: Maybe need to create table first?";
                    }
                    break;
                case TransType.FIND_RECID:
                    {
                        // The lookup fills a new item so that a failed find cannot leave mItem
                        // half-overwritten.
                        ParentHoursItem newItem = new ParentHoursItem();
                        newItem.LowerIDValue = aArg1;

                        IdLibrary.TriResult triResult = newItem.SqlSelectByLowerId("ParentHours", aConnection);
                        if (triResult == IdLibrary.TriResult.SUCCESS)
                        {
                            result = true;
                            mItem = newItem;
                        }
                        else aMessage = $"Find Record ID = {aArg1} failed.";
                    }
                    break;
                case TransType.FIND_CLAIMID:
                    {
                        ParentHoursItem newItem = new ParentHoursItem();
                        // A null argument becomes empty, and single quotes are doubled so a claim
                        // ID such as O'Neil becomes O''Neil inside the SQL string literal.
                        string claimId = (aArg1 ?? "").Replace("'", "''");

                        IdLibrary.TriResult triResult = newItem.SqlSelectByWhere("ParentHours", aConnection, $"ClaimID = '{claimId}'");
                        if (triResult == IdLibrary.TriResult.SUCCESS)
                        {
                            result = true;
                            mItem = newItem;
                        }
                        else aMessage = $"Find Claim ID = {aArg1} failed.";
                    }
                    break;
                case TransType.ADD:
                    {
                        // Add, Modify and Delete act on mItem as loaded from the display fields by
                        // the calling handler.
                        IdLibrary.TriResult triResult = mItem.InsertRecord("ParentHours", aConnection, aTransaction);
                        if (triResult == IdLibrary.TriResult.SUCCESS) result = true; else aMessage = "Insert record Error";
                    }
                    break;
                case TransType.MODIFY:
                    {
                        IdLibrary.TriResult triResult = mItem.UpdateRecordByLowerId("ParentHours", aConnection, aTransaction);
                        if (triResult == IdLibrary.TriResult.SUCCESS) result = true; else aMessage = "Update record Error";
                    }
                    break;
                case TransType.DELETE:
                    {
                        IdLibrary.TriResult triResult = mItem.DeleteRecordByLowerId("ParentHours", aConnection, aTransaction);
                        if (triResult == IdLibrary.TriResult.SUCCESS) result = true; else aMessage = "Delete record Error";
                    }
                    break;
                default:
                    // Reached by INVALID or any other unmatched value, which makes OpenTransClose
                    // roll back and return FAIL.
                    result = false;
                    aMessage = $"Unknown command type '{aType}'.";
                    break;
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
