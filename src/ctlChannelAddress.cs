/*
 * A Windows Forms control that edits the channel address of one ATDriver. On Load it copies the
 * driver's ChannelAddress into a text box, and Apply writes the text back and then disposes the
 * control's parent, which closes a dialog that hosts it. The parameterless constructor leaves the
 * driver unset, so only the constructor taking an ATDriver gives a working control.
 */
using System;
using System.Windows.Forms;

namespace S7EthernetClient
{
    /// <summary>
    /// This control will be used when user want to set the address of a channel
    /// </summary>
    public class ctlChannelAddress : UserControl
    {
        /// <summary>
        /// Null after the parameterless constructor; Load and Apply then throw inside their try
        /// blocks, and the empty catch discards the exception.
        /// </summary>
        ATDriver myDriver;

        #region Designer Region
        private GroupBox groupBox1;
        private Label label1;
        private TextBox txtChannelAddress;
        private Button btnApply;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary></summary>
        public ctlChannelAddress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for showing the user control bound to a driver
        /// </summary>
        /// <param name="d"></param>
        public ctlChannelAddress(ATDriver d) : this()
        {
            myDriver = d;
        }

        private void ctlChannelAddress_Load(object sender, EventArgs e)
        {
            try
            {
                txtChannelAddress.Text = myDriver.ChannelAddress;
            }
            catch { }
        }

        /// <summary>
        /// The address is stored before the parent is disposed, so closing the dialog never loses
        /// it; if the setter throws, the dialog stays open and nothing is shown.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                myDriver.ChannelAddress = txtChannelAddress.Text;
                // The parent is the hosting form, and disposing it ends its ShowDialog; with no
                // parent this throws, the catch discards it, and the value is still stored.
                this.Parent.Dispose();
            }
            catch { }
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
            this.txtChannelAddress = new System.Windows.Forms.TextBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtChannelAddress);
            this.groupBox1.Controls.Add(this.btnApply);
            this.groupBox1.Location = new System.Drawing.Point(17, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(380, 80);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(86, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Channel Address";
            // 
            // txtChannelAddress
            // 
            this.txtChannelAddress.Location = new System.Drawing.Point(20, 37);
            this.txtChannelAddress.Name = "txtChannelAddress";
            this.txtChannelAddress.Size = new System.Drawing.Size(240, 20);
            this.txtChannelAddress.TabIndex = 0;
            // 
            // btnApply
            // 
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApply.Location = new System.Drawing.Point(285, 35);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 1;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // ctlChannelAddress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ctlChannelAddress";
            this.Size = new System.Drawing.Size(414, 108);
            this.Load += new System.EventHandler(this.ctlChannelAddress_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
