/*
 * A tag-editing panel that loads a tag's name, address, type and description from the driver,
 * checks the typed address, and writes the values back when Apply is pressed. Apply starts
 * disabled and is disabled again on every address edit, so the user must press Check or pick a
 * type, which runs Check_Grammar and may re-enable it. Check_Grammar sorts an address into "Bit"
 * (form like DB2[0].6), "Byte" (form like MB[1]) or "Wrong", and the type rules then allow Bool
 * only for Bit addresses and numeric types for Byte addresses. Enter applies and Escape closes by
 * disposing the parent container.
 */
using System;
using System.Windows.Forms;

namespace S7EthernetClient
{
    /// <summary>
    /// This control will be used when user want to add a tag in Address Module of QUADANIX
    /// </summary>
    public class ctlTagDesign : UserControl
    {
        /// <summary>
        /// Supplies the initial values and receives the edited ones; it is null when the
        /// parameterless constructor is used, and then Load and Apply fail silently inside their
        /// catch blocks.
        /// </summary>
        ATDriver myDriver;

        #region Designer Region
        private TextBox textBox1;
        private Button button1;
        private Label label2;
        private GroupBox groupBox1;
        private Button button2;
        private Label label1;
        private Label label3;
        private TextBox textBox2;
        private TextBox textBox4;
        private ComboBox comboBox1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary></summary>
        public ctlTagDesign()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for afficher the user control (ctlTagDesigner)
        /// </summary>
        /// <param name="d"></param>
        public ctlTagDesign(ATDriver d): this()
        {
            myDriver = d;
        }

        private void ctlTagDesign_Load(object sender, EventArgs e)
        {
            try
            {
                // Handlers are attached on Load rather than in the designer, so the Text
                // assignments below also raise TextChanged only after this point.
                this.KeyPress += iCheckKey;
                textBox2.TextChanged += textBox2_TextChanged;

                textBox1.Text = myDriver.TagNameDesignMode;
                // Setting the address raises TextChanged, which leaves Apply disabled until a
                // check passes.
                textBox2.Text = myDriver.TagAddressDesignMode;
                comboBox1.Text = myDriver.TagTypeDesignMode;
                textBox4.Text = myDriver.TagDescription;

                // Access mode is fixed: every tag edited here is read-write.
                myDriver.TagClientAccessDesignMode = "ReadWrite";
                
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Any address edit invalidates the last check, so Apply stays disabled until Check or a
        /// type change passes again.
        /// </summary>
        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            button1.Enabled = false;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                myDriver.TagNameDesignMode = textBox1.Text;
                myDriver.TagAddressDesignMode = textBox2.Text;
                myDriver.TagTypeDesignMode = comboBox1.Text;
                myDriver.TagDescription = textBox4.Text;
                myDriver.TagClientAccessDesignMode = "ReadWrite";
                // Closes the host by disposing the parent container, which assumes the control
                // sits inside a disposable parent such as a form.
                this.Parent.Dispose();
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Check reuses the type-change logic so both paths apply the same rules.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            comboBox1_SelectedIndexChanged(sender, e);
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                // Check_Grammar runs again for each comparison below, so an invalid address can
                // show its message box more than once.
                if (Check_Grammar() != "Wrong")
                {
                    if (Check_Grammar() == "Bit")
                    {
                        // A bit address with a numeric type is rejected; Bool or Default is
                        // accepted, and Default is turned into Bool.
                        if (comboBox1.Text == "Byte" || comboBox1.Text == "Word" || comboBox1.Text == "Short" || comboBox1.Text == "DWord" || comboBox1.Text == "Long" || comboBox1.Text == "Float" || comboBox1.Text == "Double")
                        {
                            textBox4.Text = "Only Bool Type is for DB2[0].6, MB[1].2, IB[5].1, QB[2].7 memory address format. This is Read - Write Tag";
                            button1.Enabled = false;
                        }
                        else
                        {
                            textBox4.Text = "Only Bool Type is for DB2[0].6, MB[1].2, IB[5].1, QB[2].7 memory address format. This is Read - Write Tag";
                            if (comboBox1.Text == "Default") comboBox1.Text = "Bool";
                            button1.Enabled = true;
                        }
                    }
                    else if (Check_Grammar() == "Byte")
                    {
                        // For a byte address, Default becomes Byte and the numeric types are
                        // accepted; Bool is rejected by the else branch.
                        if ((comboBox1.Text == "Default" || comboBox1.Text == "Byte" || comboBox1.Text == "Word" || comboBox1.Text == "Short" || comboBox1.Text == "DWord" || comboBox1.Text == "Long" || comboBox1.Text == "Float" || comboBox1.Text == "Double"))
                        {
                            textBox4.Text = "Byte, Word, Short, Dword, Long, Float, Double Types are for DB2[0], MB[1], IB[5], QB[2] memory addresses format. Default type is Byte. This is Read - Write Tag";
                            if (comboBox1.Text == "Default") comboBox1.Text = "Byte";
                            button1.Enabled = true;
                        }
                        else
                        {
                            textBox4.Text = "Byte, Word, Short, Dword, Long, Float, Double Types are for DB2[0], MB[1], IB[5], QB[2] memory addresses format. Default type is Byte. This is Read - Write Tag";
                            button1.Enabled = false;
                        }

                    }
                }
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Returns "Bit", "Byte" or "Wrong" and shows a message box for most rejections. Numbers
        /// are parsed only to validate them; the parsed values are discarded.
        /// </summary>
        private string Check_Grammar()
        {
            try
            {
                // The first two characters must contain DB, MB, IB or QB and the text must contain
                // both brackets. Text shorter than two characters makes Substring throw, which the
                // outer catch reports as Wrong.
                if ((textBox2.Text.Substring(0, 2).Contains("DB") || textBox2.Text.Substring(0, 2).Contains("MB") || textBox2.Text.Substring(0, 2).Contains("IB") || textBox2.Text.Substring(0, 2).Contains("QB")) &&
                    textBox2.Text.Contains("[") && textBox2.Text.Contains("]"))
                {
                    // Exactly one dot marks a bit address: "MB[1].2" splits into "MB[1]" and "2".
                    if (textBox2.Text.Split('.').Length == 2)
                    {
                        try
                        {
                            int j = Convert.ToInt16(textBox2.Text.Split('.')[1]);
                            // Bit index must be below 8; for example "MB[1].9" is rejected, while
                            // a negative value such as ".-1" parses and passes this test.
                            if (j >= 8)
                            { MessageBox.Show("Wrong Bit Memory Address", "QUADANIX"); return "Wrong"; }
                            // Only DB prefixes may carry a number before the bracket; "MBX[1].2"
                            // has "MBX" before '[' and is rejected.
                            if (!textBox2.Text.Substring(0, 2).Contains("DB"))
                                if (textBox2.Text.Split('[')[0].Length > 2)
                                { MessageBox.Show("Wrong S7 Memory Address", "QUADANIX"); return "Wrong"; }
                            // For "DB2[0].6" this parses "2"; a missing or non-numeric block
                            // number throws and returns Wrong.
                            if (textBox2.Text.Substring(0, 2).Contains("DB"))
                                j = Convert.ToInt16(textBox2.Text.Split('[')[0].Substring(2));
                            // Parses the index between the brackets, for example "0" in
                            // "DB2[0].6"; values outside the Int16 range throw and return Wrong.
                            j = Convert.ToInt16(textBox2.Text.Split('[')[1].Split(']')[0]);
                            return "Bit";
                        }
                        catch
                        {
                            MessageBox.Show("Wrong Bit Memory Address", "QUADANIX");
                            return "Wrong";
                        }
                    }
                    else if (textBox2.Text.Split('.').Length > 2)
                    {
                        MessageBox.Show("Wrong S7 Memory Address Format", "QUADANIX");
                        return "Wrong";
                    }
                    else if (textBox2.Text.Split('.').Length == 1)
                    {
                        try
                        {
                            int j;
                            if (textBox2.Text.Substring(0, 2).Contains("DB"))
                            {
                                // Same DB block-number check as the bit branch: "DB10[4]" parses
                                // "10".
                                j = Convert.ToInt16((textBox2.Text.Split('[')[0].Substring(2, textBox2.Text.Split('[')[0].Length - 2)));
                            }
                            else
                            {
                                // Non-DB prefixes must be exactly two letters before '['.
                                if (textBox2.Text.Split('[')[0].Length > 2)
                                {
                                    MessageBox.Show("Wrong S7 Memory Address", "QUADANIX");
                                    return "Wrong";
                                }
                            }

                            // For "MB[1]" this parses "1" and the address counts as Byte.
                            j = Convert.ToInt16(textBox2.Text.Split('[')[1].Split(']')[0]);
                            return "Byte";
                        }
                        catch
                        {
                            MessageBox.Show("Wrong S7 Memory Address", "QUADANIX");
                            return "Wrong";
                        }
                    }
                    else
                        return "Wrong";
                }
                else
                {
                    MessageBox.Show("Wrong S7 Memory Address", "QUADANIX");
                    return "Wrong";
                }
            }
            catch
            {
                MessageBox.Show("Wrong S7 Memory Address", "QUADANIX");
                return "Wrong";
            }
        }

        /// <summary>
        /// Attached to the control's own KeyPress event, so it reacts only to key presses the
        /// control itself receives.
        /// </summary>
        private void iCheckKey(object sender,KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == (char)Keys.Enter)
                {
                    button1_Click(sender, e);
                }
                else if (e.KeyChar == (char)Keys.Escape)
                {
                    // Escape discards the edits without writing anything to the driver.
                    this.Parent.Dispose();
                    return;
                }
            }
            catch { }
            finally { }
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
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(20, 37);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(108, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "NewTag";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Enabled = false;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(476, 35);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "Apply";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(297, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(31, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Type";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.textBox4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textBox2);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(17, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(571, 189);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Location = new System.Drawing.Point(382, 35);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "Check";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBox4
            // 
            this.textBox4.Location = new System.Drawing.Point(20, 75);
            this.textBox4.Multiline = true;
            this.textBox4.Name = "textBox4";
            this.textBox4.ReadOnly = true;
            this.textBox4.Size = new System.Drawing.Size(531, 92);
            this.textBox4.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(165, 21);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Tag Address";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(144, 38);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(108, 20);
            this.textBox2.TabIndex = 2;
            this.textBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "Default",
            "Bool",
            "Byte",
            "Word",
            "Short",
            "DWord",
            "Long",
            "Float"});
            this.comboBox1.Location = new System.Drawing.Point(269, 37);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(94, 21);
            this.comboBox1.TabIndex = 3;
            this.comboBox1.Text = "Default";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(49, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Tag Name";
            // 
            // ctlTagDesign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ctlTagDesign";
            this.Size = new System.Drawing.Size(605, 217);
            this.Load += new System.EventHandler(this.ctlTagDesign_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
