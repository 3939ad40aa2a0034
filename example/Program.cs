// A short example host: it creates S7EthernetClient.ATDriver, uses it through
// ATDriver_Server.IATDriver as the SCADA host does, and answers one line for each command read
// from standard input:
//   channel                  shows ctlChannelAddress, prints ChannelAddress
//   device [DeviceID]        shows ctlDeviceDesign (or takes the DeviceID typed), prints DeviceID
//   tag [address type]       shows ctlTagDesign (or takes the tag typed), prints address and type
//   read                     prints the tag's value, or null
//   write <value>            writes the value to the tag, prints the reply
//   disconnect               disconnects the driver's devices
using System;
using System.Windows.Forms;
using ATDriver_Server;

namespace S7EthernetClient.Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            using (ATDriver created = new ATDriver())
            {
                IATDriver driver = created;
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0) continue;
                    try
                    {
                        Console.WriteLine(Run(driver, words));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.Message);
                    }
                }
            }
        }

        static string Run(IATDriver driver, string[] words)
        {
            switch (words[0])
            {
                case "channel":
                    ShowDialog(driver.ctlChannelAddress);
                    return driver.ChannelAddress;
                case "device":
                    if (words.Length > 1)
                    {
                        driver.DeviceID = words[1];
                    }
                    else
                    {
                        ShowDialog(driver.ctlDeviceDesign);
                        driver.DeviceID = driver.DeviceIDDesignMode;
                        driver.DeviceName = driver.DeviceNameDesignMode;
                    }
                    return driver.DeviceID;
                case "tag":
                    if (words.Length > 2)
                    {
                        driver.TagAddress = words[1];
                        driver.TagType = words[2];
                    }
                    else
                    {
                        ShowDialog(driver.ctlTagDesign);
                        driver.TagAddress = driver.TagAddressDesignMode;
                        driver.TagType = driver.TagTypeDesignMode;
                    }
                    return driver.TagAddress + " " + driver.TagType;
                case "read":
                    SendPack pack = driver.Read();
                    return pack == null ? "null" : pack.Value;
                case "write":
                    return driver.Write(new SendPack
                    {
                        ChannelAddress = driver.ChannelAddress,
                        DeviceID = driver.DeviceID,
                        TagAddress = driver.TagAddress,
                        TagType = driver.TagType,
                        Value = words.Length > 1 ? words[1] : ""
                    });
                case "disconnect":
                    return driver.Disconnect() ? "disconnected" : "not disconnected";
                default:
                    return "unknown command: " + words[0];
            }
        }

        /// <summary>Shows a design control in a dialog; its Apply button disposes the dialog.</summary>
        static void ShowDialog(UserControl control)
        {
            using (Form form = new Form())
            {
                form.AutoSize = true;
                form.Controls.Add(control);
                form.ShowDialog();
            }
        }
    }
}
