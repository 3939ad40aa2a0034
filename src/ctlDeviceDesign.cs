/*
 * A Windows Forms control for entering one S7 device: its name, PLC address, rack, slot, refresh
 * count and twenty byte ranges. It reads these from, and writes them to, the bound driver's
 * DeviceNameDesignMode and DeviceIDDesignMode. The constructor fills the grid in a fixed row
 * order. Load splits the stored ID back into the boxes and rows. Apply first validates with
 * Check_Device, then joins all values into one string and disposes the parent dialog. Load and
 * Apply both rely on that row order and on the DB rows coming first, so the grid and the encoding
 * must change together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace S7EthernetClient
{
    /// <summary>
    /// This control will be used when user want to add a device: the PLC's address, the refresh
    /// count and the ranges that DeviceBlock caches. Apply stores them as
    /// IP|Rack|Slot|Count|Ranges, the ranges joined by '*' in DeviceBlock.init's order: DB1 to DB5
    /// as use*start*end*db, then M1 to M5, Q1 to Q5 and I1 to I5 as use*start*end.
    /// </summary>
    public class ctlDeviceDesign : UserControl
    {
        ATDriver myDriver;

        #region Designer Region
        private GroupBox groupBox1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox txtDeviceName;
        private TextBox txtIPAddress;
        private TextBox txtRack;
        private TextBox txtSlot;
        private TextBox txtCount;
        private Button btnApply;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn colRange;
        private DataGridViewCheckBoxColumn colUse;
        private DataGridViewTextBoxColumn colStart;
        private DataGridViewTextBoxColumn colEnd;
        private DataGridViewTextBoxColumn colDB;
        private TextBox txtMessage;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary></summary>
        public ctlDeviceDesign()
        {
            InitializeComponent();
            // Adds twenty rows in a fixed order: DB1–DB5 at indexes 0–4, then M, Q and I. The
            // checks "row.Index < 5" in Load, Apply and Check_Device rely on the DB rows being
            // first.
            foreach (string area in new[] { "DB", "M", "Q", "I" })
            {
                for (int i = 1; i <= 5; i++)
                {
                    int row = dataGridView1.Rows.Add(area + i, false, "0", "0", area == "DB" ? "0" : "");
                    // Only DB rows have a DB Number; the others get an empty, read-only cell in
                    // column 4.
                    dataGridView1.Rows[row].Cells[4].ReadOnly = area != "DB";
                }
            }
        }

        /// <summary>
        /// Constructor for showing the user control bound to a driver
        /// </summary>
        /// <param name="d"></param>
        public ctlDeviceDesign(ATDriver d) : this()
        {
            myDriver = d;
        }

        private void ctlDeviceDesign_Load(object sender, EventArgs e)
        {
            try
            {
                txtDeviceName.Text = myDriver.DeviceNameDesignMode;
                // The stored ID must hold five '|' fields, and the fifth must hold 65 '*' entries:
                // 4 for each of the 5 DB rows plus 3 for each of the 15 others. A shorter string
                // throws an index error partway through; the catch keeps whatever was already
                // filled and leaves the rest at its defaults.
                string[] fields = myDriver.DeviceIDDesignMode.Split('|');
                txtIPAddress.Text = fields[0];
                txtRack.Text = fields[1];
                txtSlot.Text = fields[2];
                txtCount.Text = fields[3];
                string[] ranges = fields[4].Split('*');
                int k = 0;
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    // Only the text "1" checks Use; any other entry leaves it unchecked.
                    row.Cells[1].Value = ranges[k++] == "1";
                    row.Cells[2].Value = ranges[k++];
                    row.Cells[3].Value = ranges[k++];
                    if (row.Index < 5) row.Cells[4].Value = ranges[k++];
                }
            }
            catch { }
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited, so a value or check mark just entered is
            // counted by the check and the encoding below.
            dataGridView1.EndEdit();
            string error = Check_Device();
            if (error != null)
            {
                // Nothing is stored while an error remains; the dialog stays open and shows the
                // message.
                txtMessage.Text = error;
                return;
            }
            List<string> ranges = new List<string>();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                ranges.Add(IsUsed(row) ? "1" : "0");
                ranges.Add(CellText(row, 2));
                ranges.Add(CellText(row, 3));
                if (row.Index < 5) ranges.Add(CellText(row, 4));
            }
            myDriver.DeviceNameDesignMode = txtDeviceName.Text;
            // Only the IP text is trimmed. Rack, Slot and Count need no trimming, because
            // Check_Device accepts digits only. For example, DB1 used from byte 0 to 9 in DB 10
            // starts the ranges as "1*0*9*10*".
            myDriver.DeviceIDDesignMode = string.Join("|", txtIPAddress.Text.Trim(), txtRack.Text, txtSlot.Text, txtCount.Text, string.Join("*", ranges));
            this.Parent.Dispose();
        }

        /// <summary>
        /// Returns what is wrong with the fields, or null when Apply may store them.
        /// </summary>
        private string Check_Device()
        {
            if (txtIPAddress.Text.Trim() == "") return "Enter the IP address of the PLC.";
            foreach (TextBox box in new[] { txtRack, txtSlot, txtCount })
            {
                if (!IsNumber(box.Text)) return "Rack, Slot and Refresh Count must be whole numbers from 0 to 65535.";
            }
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // Columns 2 and 3 (and 4 for DB rows) are checked on every row, including rows
                // whose Use is unchecked, so an unused row with bad text still blocks Apply.
                for (int c = 2; c <= (row.Index < 5 ? 4 : 3); c++)
                {
                    if (!IsNumber(CellText(row, c))) return row.Cells[0].Value + ": Start Byte, End Byte and DB Number must be whole numbers from 0 to 65535.";
                }
                // Parsing cannot fail here, because the loop above has just accepted both cells.
                // The order is checked only for used rows: a used M1 from 10 to 4 gives "M1: End
                // Byte is below Start Byte."
                if (IsUsed(row) && ushort.Parse(CellText(row, 3)) < ushort.Parse(CellText(row, 2))) return row.Cells[0].Value + ": End Byte is below Start Byte.";
            }
            return null;
        }

        private static bool IsNumber(string text)
        {
            ushort number;
            // NumberStyles.None allows digits only, with no sign, spaces or separators. An empty
            // text fails, and so does any value above 65535, such as "65536".
            return ushort.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number);
        }

        private static bool IsUsed(DataGridViewRow row)
        {
            // Compares with a boxed true, so a cell with no value counts as unused.
            return Equals(row.Cells[1].Value, true);
        }

        private static string CellText(DataGridViewRow row, int column)
        {
            // Convert.ToString gives an empty string for a null cell value.
            return Convert.ToString(row.Cells[column].Value);
        }

        #region Designer Code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.txtRack = new System.Windows.Forms.TextBox();
            this.txtSlot = new System.Windows.Forms.TextBox();
            this.txtCount = new System.Windows.Forms.TextBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colRange = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUse = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colStart = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEnd = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.txtDeviceName);
            this.groupBox1.Controls.Add(this.txtIPAddress);
            this.groupBox1.Controls.Add(this.txtRack);
            this.groupBox1.Controls.Add(this.txtSlot);
            this.groupBox1.Controls.Add(this.txtCount);
            this.groupBox1.Controls.Add(this.btnApply);
            this.groupBox1.Controls.Add(this.dataGridView1);
            this.groupBox1.Controls.Add(this.txtMessage);
            this.groupBox1.Location = new System.Drawing.Point(17, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(571, 640);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Device Name";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(150, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "IP Address";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(280, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Rack";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(340, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Slot";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(400, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Refresh Count";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(20, 37);
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.Size = new System.Drawing.Size(120, 20);
            this.txtDeviceName.TabIndex = 1;
            this.txtDeviceName.Text = "NewDevice";
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(150, 37);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(120, 20);
            this.txtIPAddress.TabIndex = 2;
            // 
            // txtRack
            // 
            this.txtRack.Location = new System.Drawing.Point(280, 37);
            this.txtRack.Name = "txtRack";
            this.txtRack.Size = new System.Drawing.Size(50, 20);
            this.txtRack.TabIndex = 3;
            this.txtRack.Text = "0";
            // 
            // txtSlot
            // 
            this.txtSlot.Location = new System.Drawing.Point(340, 37);
            this.txtSlot.Name = "txtSlot";
            this.txtSlot.Size = new System.Drawing.Size(50, 20);
            this.txtSlot.TabIndex = 4;
            this.txtSlot.Text = "1";
            // 
            // txtCount
            // 
            this.txtCount.Location = new System.Drawing.Point(400, 37);
            this.txtCount.Name = "txtCount";
            this.txtCount.Size = new System.Drawing.Size(60, 20);
            this.txtCount.TabIndex = 5;
            this.txtCount.Text = "10";
            // 
            // btnApply
            // 
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApply.Location = new System.Drawing.Point(476, 35);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 7;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colRange,
            this.colUse,
            this.colStart,
            this.colEnd,
            this.colDB});
            this.dataGridView1.Location = new System.Drawing.Point(20, 70);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(531, 490);
            this.dataGridView1.TabIndex = 6;
            // 
            // colRange
            // 
            this.colRange.HeaderText = "Range";
            this.colRange.Name = "colRange";
            this.colRange.ReadOnly = true;
            // 
            // colUse
            // 
            this.colUse.HeaderText = "Use";
            this.colUse.Name = "colUse";
            this.colUse.Width = 60;
            // 
            // colStart
            // 
            this.colStart.HeaderText = "Start Byte";
            this.colStart.Name = "colStart";
            // 
            // colEnd
            // 
            this.colEnd.HeaderText = "End Byte";
            this.colEnd.Name = "colEnd";
            // 
            // colDB
            // 
            this.colDB.HeaderText = "DB Number";
            this.colDB.Name = "colDB";
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new System.Drawing.Point(20, 570);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new System.Drawing.Size(531, 50);
            this.txtMessage.TabIndex = 13;
            // 
            // ctlDeviceDesign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ctlDeviceDesign";
            this.Size = new System.Drawing.Size(605, 668);
            this.Load += new System.EventHandler(this.ctlDeviceDesign_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
