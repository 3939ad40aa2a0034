/*
 * Checks that Disconnect makes reads fail until repeated failures drop the device and a later Read
 * rebuilds it, and that disposing a Device closes its S7 connection.
 */
using Xunit;

namespace S7EthernetClient.Tests
{
    public class DisconnectTests
    {
        const string Ip = "127.0.0.13";

        [Fact]
        public void After_Disconnect_reads_fail_until_the_device_is_rebuilt()
        {
            TestPlc.Put(Ip, "M", 0, 5, 7);
            ATDriver driver = new ATDriver { DeviceID = TestPlc.DeviceID(Ip, 10) };
            Assert.Equal("7", TestPlc.Read(driver, "MB[5]", "Byte"));
            // The driver.Read calls below reuse the tag MB[5] left by the first read.
            Assert.True(driver.Disconnect());
            // Ten failed reads bring BadCount to 10, the eleventh drops the device.
            for (int i = 0; i < 11; i++) Assert.Null(driver.Read());
            Assert.Equal("7", TestPlc.Read(driver, "MB[5]", "Byte"));
        }

        [Fact]
        public void Disposing_a_device_closes_its_connection()
        {
            Device device = new Device(TestPlc.DeviceID(Ip, 10));
            device.Connect();
            // using disposes the device once the assertion ends, so the next line sees the
            // connection closed.
            using (device) Assert.True(device.S7Client.Connected());
            Assert.False(device.S7Client.Connected());
        }
    }
}
