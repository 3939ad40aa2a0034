/*
 * Writes each data type through ATDriver and reads it back from the PLC, checks that a Bool write
 * changes only its own bit, and checks the reply text for each kind of write that cannot be done.
 */
using Xunit;

namespace S7EthernetClient.Tests
{
    public class WriteTests
    {
        const string Ip = "127.0.0.12";

        // No range is used, so every read comes from the PLC itself.
        static readonly string Device = TestPlc.DeviceID(Ip, 10);

        /// <summary>
        /// The offsets keep the values, one to four bytes wide, from overlapping: Word at 42 and
        /// 43, DWord at 46 to 49, Long at 50 to 53, Float at 54 to 57.
        /// </summary>
        [Theory]
        [InlineData("DB3[40].3", "Bool", "1")]
        [InlineData("MB[41]", "Byte", "200")]
        [InlineData("IB[42]", "Word", "258")]
        [InlineData("QB[44]", "Short", "-2")]
        [InlineData("DB3[46]", "DWord", "4000000000")]
        [InlineData("MB[50]", "Long", "-100000")]
        [InlineData("QB[54]", "Float", "-3")]
        public void Write_stores_each_type_and_Read_gives_it_back(string address, string type, string value)
        {
            ATDriver driver = new ATDriver { DeviceID = Device };
            Assert.Equal("Good", TestPlc.Write(driver, address, type, value));
            Assert.Equal(value, TestPlc.Read(driver, address, type));
        }

        [Fact]
        public void A_Bool_write_changes_its_bit_and_keeps_the_other_seven()
        {
            ATDriver driver = new ATDriver { DeviceID = Device };
            Assert.Equal("Good", TestPlc.Write(driver, "MB[60]", "Byte", "255"));
            // Clearing bit 3 of 255 leaves 255 - 8 = 247.
            Assert.Equal("Good", TestPlc.Write(driver, "MB[60].3", "Bool", "0"));
            Assert.Equal("247", TestPlc.Read(driver, "MB[60]", "Byte"));
        }

        /// <summary>
        /// Replies by cause: a Byte of 256 or a negative index gives Bad, a Bool value of on is a
        /// wrong value, Double is read only, and a host with no PLC gives Device Disconnected.
        /// </summary>
        [Theory]
        [InlineData(Ip, "MB[70]", "Byte", "256", "Bad")]
        [InlineData(Ip, "DB3[-1]", "Word", "1", "Bad")]
        [InlineData(Ip, "MB[70].1", "Bool", "on", "Wrong Value to Write")]
        [InlineData(Ip, "MB[70]", "Double", "1", "This is read only variable type")]
        [InlineData("no-plc", "MB[70]", "Byte", "1", "Device Disconnected")]
        public void Write_replies_to_what_it_cannot_write(string host, string address, string type, string value, string reply)
        {
            ATDriver driver = new ATDriver { DeviceID = TestPlc.DeviceID(host, 10) };
            Assert.Equal(reply, TestPlc.Write(driver, address, type, value));
        }
    }
}
