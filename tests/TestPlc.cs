using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ATDriver_Server;
using Snap7;

namespace S7EthernetClient.Tests
{
    /// <summary>
    /// Sets up the PLC stand-in's memory and drives ATDriver as the host does. Each test class
    /// has its own PLC address, as the memory of an address is shared by the whole process.
    /// </summary>
    static class TestPlc
    {
        /// <summary>
        /// A DeviceID whose twenty ranges are unused but for the first of each area given here.
        /// </summary>
        public static string DeviceID(string ip, int count, string db1 = "0*0*0*0", string m1 = "0*0*0", string q1 = "0*0*0", string i1 = "0*0*0")
        {
            string Rest(string first, string unused) => first + string.Concat(Enumerable.Repeat("*" + unused, 4));
            return ip + "|0|1|" + count + "|" + string.Join("*", Rest(db1, "0*0*0*0"), Rest(m1, "0*0*0"), Rest(q1, "0*0*0"), Rest(i1, "0*0*0"));
        }

        /// <summary>Puts bytes into an area ("DB", "M", "I" or "Q") of the PLC at ip.</summary>
        public static void Put(string ip, string area, int dbNumber, int start, params byte[] bytes)
        {
            S7Client client = new S7Client();
            client.ConnectTo(ip, 0, 1);
            int result = area == "DB" ? client.DBWrite(dbNumber, start, bytes.Length, bytes)
                : area == "M" ? client.MBWrite(start, bytes.Length, bytes)
                : area == "I" ? client.EBWrite(start, bytes.Length, bytes)
                : client.ABWrite(start, bytes.Length, bytes);
            Xunit.Assert.Equal(0, result);
        }

        public static string Read(ATDriver driver, string address, string type)
        {
            driver.TagAddress = address;
            driver.TagType = type;
            SendPack pack = driver.Read();
            return pack == null ? null : pack.Value;
        }

        /// <summary>
        /// Starts the licence check unless a Read has, and skips the frmLicense that it shows
        /// once per process, so that no other thread draws while a test's forms do: libgdiplus,
        /// which draws for WinForms under Mono, is not safe across threads. True when it was shown.
        /// </summary>
        public static bool SkipLicenseForm()
        {
            return licenseFormSkipped.Value;
        }

        static readonly Lazy<bool> licenseFormSkipped = new Lazy<bool>(() =>
        {
            LicenseManagement.Instance.Start();
            for (int i = 0; i < 100; i++)
            {
                frmLicense form = Application.OpenForms.OfType<frmLicense>().FirstOrDefault();
                if (form != null && form.IsHandleCreated)
                {
                    form.Invoke((Action)(() => ((Button)form.Controls.Find("btnSkip", true).Single()).PerformClick()));
                    for (int j = 0; j < 100 && !form.IsDisposed; j++) Thread.Sleep(50);
                    return form.IsDisposed;
                }
                Thread.Sleep(100);
            }
            return false;
        });

        public static string Write(ATDriver driver, string address, string type, string value)
        {
            return driver.Write(new SendPack { DeviceID = driver.DeviceID, TagAddress = address, TagType = type, Value = value });
        }
    }
}
