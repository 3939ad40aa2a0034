/*
 * Drives the driver's device, channel and tag design controls as the host does: each control is
 * hosted in a shown Form, its named boxes, grid cells and combo box are filled, and its buttons
 * are clicked with PerformClick. The device tests check the DeviceID string that Apply builds,
 * ip|0|slot|Count| followed by twenty star-joined ranges, both against the grid and by reading
 * through it. The other tests check what Load shows and what Apply stores. A successful Apply must
 * close the host form, and a wrong field must leave the form open with a message.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace S7EthernetClient.Tests
{
    /// <summary>
    /// The design controls hosted in a Form, as the host shows them.
    /// </summary>
    public class DesignControlTests
    {
        /// <summary>
        /// Its own address keeps the PLC memory this class writes apart from the memory the other
        /// test classes write.
        /// </summary>
        const string Ip = "127.0.0.15";

        public DesignControlTests()
        {
            // Called before any form here is shown, so the licence window is dismissed first and
            // no other thread draws while these forms do.
            TestPlc.SkipLicenseForm();
        }

        /// <summary>
        /// Showing the form raises the control's Load, which the Load tests rely on; tests that
        /// expect Apply to close the form keep the returned Form so they can check IsDisposed.
        /// </summary>
        static Form Show(UserControl control)
        {
            Form form = new Form();
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        /// <summary>
        /// Searches all nested children; Single throws unless exactly one control has the name, so
        /// a renamed control fails the test at once.
        /// </summary>
        static T Find<T>(Control control, string name) where T : Control
        {
            return (T)control.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Every range is unused: five four-field DB entries followed by fifteen three-field
        /// entries, the same layout that TestPlc.DeviceID builds; tests clone the array before
        /// setting one entry.
        /// </summary>
        static readonly string[] Unused = Enumerable.Repeat("0*0*0*0", 5).Concat(Enumerable.Repeat("0*0*0", 15)).ToArray();

        [Fact]
        public void Device_Apply_gives_a_DeviceID_that_Read_serves_from_the_range_set()
        {
            // 0x12 and 0x34 go into M bytes 32 and 33, inside the 30 to 39 range set below, and
            // read back as the Word 0x1234 = 4660.
            TestPlc.Put(Ip, "M", 0, 32, 0x12, 0x34);
            ATDriver driver = new ATDriver();
            UserControl control = driver.ctlDeviceDesign;
            Form form = Show(control);
            Find<TextBox>(control, "txtDeviceName").Text = "Press";
            Find<TextBox>(control, "txtIPAddress").Text = Ip;
            DataGridView grid = Find<DataGridView>(control, "dataGridView1");
            // Row 6 is the range M2.
            grid.Rows[6].Cells[1].Value = true;
            grid.Rows[6].Cells[2].Value = "30";
            grid.Rows[6].Cells[3].Value = "39";
            Find<Button>(control, "btnApply").PerformClick();

            // Index 6 of the twenty entries is the grid row set above: enabled, start 30, end 39.
            string[] ranges = (string[])Unused.Clone();
            ranges[6] = "1*30*39";
            // A successful Apply closes the host form.
            Assert.True(form.IsDisposed);
            Assert.Equal("Press", driver.DeviceNameDesignMode);
            // The test never sets slot or Count, so the 1 and 10 here are the values a new control
            // applies.
            Assert.Equal(Ip + "|0|1|10|" + string.Join("*", ranges), driver.DeviceIDDesignMode);
            // Feeding the designed ID back in as DeviceID shows that the driver reads M bytes 32
            // and 33 through that range.
            driver.DeviceID = driver.DeviceIDDesignMode;
            Assert.Equal("4660", TestPlc.Read(driver, "MB[32]", "Word"));
        }

        [Fact]
        public void Device_Load_shows_the_stored_device_and_Apply_keeps_it()
        {
            string[] ranges = (string[])Unused.Clone();
            // DB entries carry enable, start, end and DB number; the grid's DB2 row must show them
            // as true, 4, 7 and 9.
            ranges[1] = "1*4*7*9";
            ranges[19] = "1*0*3";
            // Slot 2 and Count 5 are the values the boxes must show after Load.
            string stored = Ip + "|0|2|5|" + string.Join("*", ranges);
            ATDriver driver = new ATDriver { DeviceNameDesignMode = "Press", DeviceIDDesignMode = stored };
            UserControl control = driver.ctlDeviceDesign;
            Show(control);
            Assert.Equal("Press", Find<TextBox>(control, "txtDeviceName").Text);
            Assert.Equal(Ip, Find<TextBox>(control, "txtIPAddress").Text);
            Assert.Equal("2", Find<TextBox>(control, "txtSlot").Text);
            Assert.Equal("5", Find<TextBox>(control, "txtCount").Text);
            DataGridViewRow db2 = Find<DataGridView>(control, "dataGridView1").Rows[1];
            Assert.Equal(new object[] { "DB2", true, "4", "7", "9" }, db2.Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            // Cleared, so the final check can pass only if Apply writes the ID again, unchanged
            // from what Load showed.
            driver.DeviceIDDesignMode = null;
            Find<Button>(control, "btnApply").PerformClick();
            Assert.Equal(stored, driver.DeviceIDDesignMode);
        }

        [Theory]
        [InlineData("txtIPAddress", " ", -1, "0")]
        [InlineData("txtRack", "x", -1, "0")]
        [InlineData("txtCount", "70000", -1, "0")]
        [InlineData("txtSlot", "1", 2, "-1")]
        [InlineData("txtSlot", "1", 11, "5")]
        public void Device_Apply_stores_nothing_while_a_field_is_wrong(string box, string text, int row, string end)
        {
            ATDriver driver = new ATDriver();
            UserControl control = driver.ctlDeviceDesign;
            using (Form form = Show(control))
            {
                Find<TextBox>(control, "txtIPAddress").Text = Ip;
                Find<TextBox>(control, box).Text = text;
                // The first three cases each make one box wrong; the slot cases give a valid slot
                // of 1 and make a grid range wrong instead, with row 2 ending at -1 and row 11
                // ending at 5, before its start of 10.
                if (row >= 0)
                {
                    DataGridView grid = Find<DataGridView>(control, "dataGridView1");
                    grid.Rows[row].Cells[1].Value = true;
                    grid.Rows[row].Cells[2].Value = "10";
                    grid.Rows[row].Cells[3].Value = end;
                }
                Find<Button>(control, "btnApply").PerformClick();
                // On failure nothing is stored, the form stays open and the message box is filled.
                Assert.Null(driver.DeviceIDDesignMode);
                Assert.False(form.IsDisposed);
                Assert.NotEqual("", Find<TextBox>(control, "txtMessage").Text);
            }
        }

        [Fact]
        public void Channel_Load_shows_the_address_and_Apply_stores_it()
        {
            ATDriver driver = new ATDriver { ChannelAddress = "Channel1" };
            UserControl control = driver.ctlChannelAddress;
            Form form = Show(control);
            TextBox address = Find<TextBox>(control, "txtChannelAddress");
            Assert.Equal("Channel1", address.Text);
            address.Text = "Channel2";
            // Apply stores the edited text and closes the form, as the device control's Apply
            // does.
            Find<Button>(control, "btnApply").PerformClick();
            Assert.True(form.IsDisposed);
            Assert.Equal("Channel2", driver.ChannelAddress);
        }

        [Fact]
        public void Tag_Check_picks_Bool_for_a_bit_address_and_Apply_stores_the_tag()
        {
            // The loaded tag is a byte address with type Default; the boxes are then overwritten
            // with a bit address.
            ATDriver driver = new ATDriver { TagAddressDesignMode = "MB[0]", TagTypeDesignMode = "Default" };
            UserControl control = driver.ctlTagDesign;
            Show(control);
            Find<TextBox>(control, "textBox1").Text = "Motor";
            Find<TextBox>(control, "textBox2").Text = "DB2[0].6";
            ComboBox type = Find<ComboBox>(control, "comboBox1");
            type.Text = "Default";
            // button2 runs Check, which for type Default and the .6 bit address switches the type
            // to Bool and enables button1, the Apply button.
            Find<Button>(control, "button2").PerformClick();
            Button apply = Find<Button>(control, "button1");
            Assert.Equal("Bool", type.Text);
            Assert.True(apply.Enabled);
            apply.PerformClick();
            Assert.Equal("Motor", driver.TagNameDesignMode);
            Assert.Equal("DB2[0].6", driver.TagAddressDesignMode);
            Assert.Equal("Bool", driver.TagTypeDesignMode);
        }

        /// <summary>
        /// A non-numeric DB number or byte index in a bit address makes Check warn.
        /// </summary>
        [Theory]
        [InlineData("DBx[0].6")]
        [InlineData("MB[x].2")]
        public void Tag_Check_warns_and_keeps_Apply_disabled_for_a_bit_address_with_a_wrong_number(string address)
        {
            ATDriver driver = new ATDriver { TagAddressDesignMode = "MB[0].1", TagTypeDesignMode = "Bool" };
            UserControl control = driver.ctlTagDesign;
            using (Show(control))
            using (Timer closer = new Timer { Interval = 100 })
            {
                bool warned = false;
                // The tick runs on this thread's message loop, so it can fire only while Check is
                // still pumping messages with its warning window open; closing that window lets
                // PerformClick return.
                closer.Tick += (sender, e) =>
                {
                    // The warning is found by its window title.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "QUADANIX");
                    if (box != null) { warned = true; box.Close(); }
                };
                closer.Start();
                Find<TextBox>(control, "textBox2").Text = address;
                Find<Button>(control, "button2").PerformClick();
                Assert.True(warned);
                Assert.False(Find<Button>(control, "button1").Enabled);
            }
        }

        [Fact]
        public void Tag_Check_keeps_Apply_disabled_for_a_bit_address_with_a_byte_type()
        {
            ATDriver driver = new ATDriver { TagAddressDesignMode = "MB[1].2", TagTypeDesignMode = "Byte" };
            UserControl control = driver.ctlTagDesign;
            using (Show(control))
            {
                // Check runs on the loaded address MB[1].2 with type Byte, a bit address paired
                // with a byte type.
                Find<Button>(control, "button2").PerformClick();
                Assert.False(Find<Button>(control, "button1").Enabled);
            }
        }
    }
}
