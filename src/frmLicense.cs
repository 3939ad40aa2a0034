/*
 * A small dialog that asks for a serial key, activates it through LicenseHelper for the product
 * and computer ID given to the constructor, and closes only when activation returns OK. Skip
 * closes the dialog without checking anything, and the link label opens the product website
 * through the shell.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace S7EthernetClient
{
    public class frmLicense : Form
    {
        #region Fields

        /// <summary>
        /// Opened by the link label; the label text set in the designer is the same value.
        /// </summary>
        private const string WEBSITE = "http://quadanix.example";
        /// <summary>
        /// Used both as the license product name and as the caption of every message box.
        /// </summary>
        private readonly string product;
        private readonly string computerID;

        private Label lblTitleProduct;
        private Label lblWebsite;
        private Label lblTitleLicense;
        private Button btnSkip;
        private Button btnComfirm;
        private TextBox txtSerialKey;
        private GroupBox grpLicense;
        private Label lblLink;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructor
        public frmLicense(string product, string computerID)
        {
            InitializeComponent();
            this.product = product;
            this.computerID = computerID;
            // Handlers are wired here rather than in the designer code, after InitializeComponent
            // has created the controls.
            btnComfirm.Click += BtnComfirm_Click;
            btnSkip.Click += BtnSkip_Click;
            lblLink.Click += LblLink_Click;
        }
        #endregion

        #region Events
        private void BtnComfirm_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is rejected before any network call; other text,
            // including surrounding spaces, is sent as typed.
            if (string.IsNullOrWhiteSpace(txtSerialKey.Text))
            {
                MessageBox.Show("Please enter serial key to active license!", product,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // On OK this also writes the key file, so later runs can check the license from disk.
            var result = LicenseHelper.CheckLicenseAndCreateFileLic(new LicenseParametter
            {
                SerialKey = txtSerialKey.Text,
                Product = product,
                ComputerID = computerID
            });
            // Every non-OK result (NOTFOUND or FAIL) shows the same failure message and leaves the
            // dialog open for another try.
            if (result == LicenseCode.OK)
            {
                MessageBox.Show("Active license successfully.", product,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            else
            {
                MessageBox.Show("Active license fail.", product,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Closing without activation gives the caller no result code, because DialogResult is
        /// never set.
        /// </summary>
        private void BtnSkip_Click(object sender, EventArgs e) => Close();

        /// <summary>
        /// Starts the URL through the shell, which normally opens it in the default browser.
        /// </summary>
        private void LblLink_Click(object sender, EventArgs e) => Process.Start(WEBSITE);
        #endregion

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitleProduct = new System.Windows.Forms.Label();
            this.lblWebsite = new System.Windows.Forms.Label();
            this.lblTitleLicense = new System.Windows.Forms.Label();
            this.btnSkip = new System.Windows.Forms.Button();
            this.btnComfirm = new System.Windows.Forms.Button();
            this.txtSerialKey = new System.Windows.Forms.TextBox();
            this.grpLicense = new System.Windows.Forms.GroupBox();
            this.lblLink = new System.Windows.Forms.Label();
            this.grpLicense.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitleProduct
            // 
            this.lblTitleProduct.AutoSize = true;
            this.lblTitleProduct.Location = new System.Drawing.Point(96, 37);
            this.lblTitleProduct.Name = "lblTitleProduct";
            this.lblTitleProduct.Size = new System.Drawing.Size(260, 15);
            this.lblTitleProduct.TabIndex = 7;
            this.lblTitleProduct.Text = "Driver S7EthernetClient has not been licensed!";
            // 
            // lblWebsite
            // 
            this.lblWebsite.AutoSize = true;
            this.lblWebsite.Location = new System.Drawing.Point(253, 181);
            this.lblWebsite.Name = "lblWebsite";
            this.lblWebsite.Size = new System.Drawing.Size(54, 15);
            this.lblWebsite.TabIndex = 6;
            this.lblWebsite.Text = "Website:";
            // 
            // lblTitleLicense
            // 
            this.lblTitleLicense.AutoSize = true;
            this.lblTitleLicense.Location = new System.Drawing.Point(113, 58);
            this.lblTitleLicense.Name = "lblTitleLicense";
            this.lblTitleLicense.Size = new System.Drawing.Size(222, 15);
            this.lblTitleLicense.TabIndex = 4;
            this.lblTitleLicense.Text = "Please enter serial key to active license!";
            // 
            // btnSkip
            // 
            this.btnSkip.Location = new System.Drawing.Point(231, 123);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(89, 28);
            this.btnSkip.TabIndex = 3;
            this.btnSkip.Text = "Skip";
            this.btnSkip.UseVisualStyleBackColor = true;
            // 
            // btnComfirm
            // 
            this.btnComfirm.Location = new System.Drawing.Point(333, 123);
            this.btnComfirm.Name = "btnComfirm";
            this.btnComfirm.Size = new System.Drawing.Size(89, 28);
            this.btnComfirm.TabIndex = 2;
            this.btnComfirm.Text = "Comfirm";
            this.btnComfirm.UseVisualStyleBackColor = true;
            // 
            // txtSerialKey
            // 
            this.txtSerialKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSerialKey.ForeColor = System.Drawing.Color.Black;
            this.txtSerialKey.Location = new System.Drawing.Point(14, 87);
            this.txtSerialKey.Name = "txtSerialKey";
            this.txtSerialKey.Size = new System.Drawing.Size(408, 21);
            this.txtSerialKey.TabIndex = 0;
            this.txtSerialKey.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // grpLicense
            // 
            this.grpLicense.Controls.Add(this.lblLink);
            this.grpLicense.Controls.Add(this.lblWebsite);
            this.grpLicense.Controls.Add(this.lblTitleProduct);
            this.grpLicense.Controls.Add(this.btnSkip);
            this.grpLicense.Controls.Add(this.btnComfirm);
            this.grpLicense.Controls.Add(this.txtSerialKey);
            this.grpLicense.Controls.Add(this.lblTitleLicense);
            this.grpLicense.Location = new System.Drawing.Point(14, 7);
            this.grpLicense.Name = "grpLicense";
            this.grpLicense.Size = new System.Drawing.Size(436, 211);
            this.grpLicense.TabIndex = 15;
            this.grpLicense.TabStop = false;
            // 
            // lblLink
            // 
            this.lblLink.AutoSize = true;
            this.lblLink.ForeColor = System.Drawing.Color.Blue;
            this.lblLink.Location = new System.Drawing.Point(316, 181);
            this.lblLink.Name = "lblLink";
            this.lblLink.Size = new System.Drawing.Size(106, 15);
            this.lblLink.TabIndex = 8;
            this.lblLink.Text = "http://quadanix.example";
            // 
            // frmLicense
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 231);
            this.Controls.Add(this.grpLicense);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLicense";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Driver S7EthernetClient License";
            this.TopMost = true;
            this.grpLicense.ResumeLayout(false);
            this.grpLicense.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
