namespace ChildCare
{
    partial class ParentHoursEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CreateTableButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.DestroyTableButton = new System.Windows.Forms.Button();
            this.FindRecIdButton = new System.Windows.Forms.Button();
            this.AddButton = new System.Windows.Forms.Button();
            this.ModifyButton = new System.Windows.Forms.Button();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.FindRecIdBox = new System.Windows.Forms.TextBox();
            this.FindClaimIdBox = new System.Windows.Forms.TextBox();
            this.FindClaimIdButton = new System.Windows.Forms.Button();
            this.ClearButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.VendorBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.ClaimIdBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.WeekEndingSaturday = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.RateBox = new System.Windows.Forms.TextBox();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.RecIdBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // CreateTableButton
            // 
            this.CreateTableButton.Location = new System.Drawing.Point(12, 12);
            this.CreateTableButton.Name = "CreateTableButton";
            this.CreateTableButton.Size = new System.Drawing.Size(133, 23);
            this.CreateTableButton.TabIndex = 0;
            this.CreateTableButton.Text = "Create Table";
            this.CreateTableButton.UseVisualStyleBackColor = true;
            this.CreateTableButton.Click += new System.EventHandler(this.CreateTableButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(491, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 25);
            this.label1.TabIndex = 1;
            this.label1.Text = "Parent Hours Editor";
            // 
            // DestroyTableButton
            // 
            this.DestroyTableButton.Location = new System.Drawing.Point(12, 41);
            this.DestroyTableButton.Name = "DestroyTableButton";
            this.DestroyTableButton.Size = new System.Drawing.Size(133, 23);
            this.DestroyTableButton.TabIndex = 2;
            this.DestroyTableButton.Text = "Destroy Table";
            this.DestroyTableButton.UseVisualStyleBackColor = true;
            this.DestroyTableButton.Click += new System.EventHandler(this.DestroyTableButton_Click);
            // 
            // FindRecIdButton
            // 
            this.FindRecIdButton.Location = new System.Drawing.Point(292, 74);
            this.FindRecIdButton.Name = "FindRecIdButton";
            this.FindRecIdButton.Size = new System.Drawing.Size(162, 23);
            this.FindRecIdButton.TabIndex = 3;
            this.FindRecIdButton.Text = "Find Rec ID";
            this.FindRecIdButton.UseVisualStyleBackColor = true;
            this.FindRecIdButton.Click += new System.EventHandler(this.FindRecIdButton_Click);
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(487, 207);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(75, 23);
            this.AddButton.TabIndex = 4;
            this.AddButton.Text = "Add";
            this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // ModifyButton
            // 
            this.ModifyButton.Location = new System.Drawing.Point(603, 208);
            this.ModifyButton.Name = "ModifyButton";
            this.ModifyButton.Size = new System.Drawing.Size(75, 23);
            this.ModifyButton.TabIndex = 5;
            this.ModifyButton.Text = "Modify";
            this.ModifyButton.UseVisualStyleBackColor = true;
            this.ModifyButton.Click += new System.EventHandler(this.ModifyButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.Location = new System.Drawing.Point(716, 207);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(75, 23);
            this.DeleteButton.TabIndex = 6;
            this.DeleteButton.Text = "Delete";
            this.DeleteButton.UseVisualStyleBackColor = true;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // FindRecIdBox
            // 
            this.FindRecIdBox.Location = new System.Drawing.Point(478, 74);
            this.FindRecIdBox.Name = "FindRecIdBox";
            this.FindRecIdBox.Size = new System.Drawing.Size(372, 22);
            this.FindRecIdBox.TabIndex = 7;
            // 
            // FindClaimIdBox
            // 
            this.FindClaimIdBox.Location = new System.Drawing.Point(478, 103);
            this.FindClaimIdBox.Name = "FindClaimIdBox";
            this.FindClaimIdBox.Size = new System.Drawing.Size(372, 22);
            this.FindClaimIdBox.TabIndex = 9;
            // 
            // FindClaimIdButton
            // 
            this.FindClaimIdButton.Location = new System.Drawing.Point(292, 103);
            this.FindClaimIdButton.Name = "FindClaimIdButton";
            this.FindClaimIdButton.Size = new System.Drawing.Size(162, 23);
            this.FindClaimIdButton.TabIndex = 8;
            this.FindClaimIdButton.Text = "Find Claim ID";
            this.FindClaimIdButton.UseVisualStyleBackColor = true;
            this.FindClaimIdButton.Click += new System.EventHandler(this.FindClaimIdButton_Click);
            // 
            // ClearButton
            // 
            this.ClearButton.Location = new System.Drawing.Point(373, 207);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(75, 23);
            this.ClearButton.TabIndex = 10;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = true;
            this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(338, 275);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 17);
            this.label2.TabIndex = 11;
            this.label2.Text = "Rec ID";
            // 
            // VendorBox
            // 
            this.VendorBox.Location = new System.Drawing.Point(411, 314);
            this.VendorBox.Name = "VendorBox";
            this.VendorBox.Size = new System.Drawing.Size(357, 22);
            this.VendorBox.TabIndex = 12;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(335, 315);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 17);
            this.label3.TabIndex = 14;
            this.label3.Text = "Vendor";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(329, 353);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 17);
            this.label4.TabIndex = 15;
            this.label4.Text = "Claim ID";
            // 
            // ClaimIdBox
            // 
            this.ClaimIdBox.Location = new System.Drawing.Point(411, 350);
            this.ClaimIdBox.Name = "ClaimIdBox";
            this.ClaimIdBox.Size = new System.Drawing.Size(357, 22);
            this.ClaimIdBox.TabIndex = 16;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(270, 393);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(117, 17);
            this.label5.TabIndex = 17;
            this.label5.Text = "Week Ending Sat";
            // 
            // WeekEndingSaturday
            // 
            this.WeekEndingSaturday.Location = new System.Drawing.Point(413, 390);
            this.WeekEndingSaturday.Name = "WeekEndingSaturday";
            this.WeekEndingSaturday.Size = new System.Drawing.Size(186, 22);
            this.WeekEndingSaturday.TabIndex = 18;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(310, 431);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(77, 17);
            this.label6.TabIndex = 19;
            this.label6.Text = "Rate ($/hr)";
            // 
            // RateBox
            // 
            this.RateBox.Location = new System.Drawing.Point(414, 428);
            this.RateBox.Name = "RateBox";
            this.RateBox.Size = new System.Drawing.Size(112, 22);
            this.RateBox.TabIndex = 20;
            // 
            // StatusLabel
            // 
            this.StatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(475, 591);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(177, 17);
            this.StatusLabel.TabIndex = 21;
            this.StatusLabel.Text = "Enter data and click button";
            this.StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RecIdBox
            // 
            this.RecIdBox.Location = new System.Drawing.Point(411, 272);
            this.RecIdBox.Name = "RecIdBox";
            this.RecIdBox.ReadOnly = true;
            this.RecIdBox.Size = new System.Drawing.Size(357, 22);
            this.RecIdBox.TabIndex = 22;
            this.RecIdBox.Text = "Assigned on Add";
            // 
            // ParentHoursEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1244, 640);
            this.Controls.Add(this.RecIdBox);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.RateBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.WeekEndingSaturday);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.ClaimIdBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.VendorBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ClearButton);
            this.Controls.Add(this.FindClaimIdBox);
            this.Controls.Add(this.FindClaimIdButton);
            this.Controls.Add(this.FindRecIdBox);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.ModifyButton);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.FindRecIdButton);
            this.Controls.Add(this.DestroyTableButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CreateTableButton);
            this.Name = "ParentHoursEditor";
            this.Text = "Parent Hours";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button CreateTableButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button DestroyTableButton;
        private System.Windows.Forms.Button FindRecIdButton;
        private System.Windows.Forms.Button AddButton;
        private System.Windows.Forms.Button ModifyButton;
        private System.Windows.Forms.Button DeleteButton;
        private System.Windows.Forms.TextBox FindRecIdBox;
        private System.Windows.Forms.TextBox FindClaimIdBox;
        private System.Windows.Forms.Button FindClaimIdButton;
        private System.Windows.Forms.Button ClearButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox VendorBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox ClaimIdBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox WeekEndingSaturday;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox RateBox;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.TextBox RecIdBox;
        private ParentHoursItem mItem;
    }
}
