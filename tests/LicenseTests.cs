/*
 * Checks the licence helper's answers with no licence file and with a made-up key, and checks that
 * a Read returns while the licence window waits for the user.
 */
using System.Threading.Tasks;
using Xunit;

namespace S7EthernetClient.Tests
{
    public class LicenseTests
    {
        const string Ip = "127.0.0.14";

        static LicenseParametter Parametter(string serialKey)
        {
            // The product and computer ID stay fixed; only the serial key varies between tests.
            return new LicenseParametter { SerialKey = serialKey, Product = "S7EthernetClient", ComputerID = "000000000000" };
        }

        [Fact]
        public void Without_a_licence_file_the_check_answers_NOTFOUND()
        {
            Assert.Equal(LicenseCode.NOTFOUND, LicenseHelper.CheckLicenseFromFileLic(Parametter(null)));
        }

        [Fact]
        public void A_made_up_serial_key_is_not_activated()
        {
            Assert.NotEqual(LicenseCode.OK, LicenseHelper.CheckLicenseAndCreateFileLic(Parametter("MADE-UP-KEY")));
        }

        [Fact]
        public async Task Read_returns_its_value_while_the_licence_form_waits_for_the_user()
        {
            TestPlc.Put(Ip, "M", 0, 1, 9);
            ATDriver driver = new ATDriver { DeviceID = TestPlc.DeviceID(Ip, 10) };
            Task<string> read = Task.Run(() => TestPlc.Read(driver, "MB[1]", "Byte"));
            // WhenAny returns the read task itself only if that task finishes within 10 seconds.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(10000)));
            Assert.Equal("9", await read);

            // With no licence here the check shows frmLicense on its own thread.
            Assert.True(TestPlc.SkipLicenseForm());
        }
    }
}
