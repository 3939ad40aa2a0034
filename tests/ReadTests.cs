/*
 * Reads every area and data type through ATDriver at two places: byte 12, inside the first range
 * of its area, and byte 100, outside all ranges and so read from the PLC. Both offsets hold the
 * same four bytes, so each pair must agree. The class also checks that a value overlapping a range
 * end is read whole, and that cached range bytes stay until a refresh.
 */
using Xunit;

namespace S7EthernetClient.Tests
{
    public class ReadTests
    {
        const string Ip = "127.0.0.11";

        // In each area one range covers bytes 10 to 29 (of DB 5 for the DB range); byte 100 lies
        // outside every range, so it is read from the PLC itself.
        static readonly string Device = TestPlc.DeviceID(Ip, 10, db1: "1*10*29*5", m1: "1*10*29", q1: "1*10*29", i1: "1*10*29");

        /// <summary>
        /// Runs once before any test of the class and writes the same bytes at both offsets in each
        /// area; dbNumber 5 is used only for DB.
        /// </summary>
        static ReadTests()
        {
            // 0xBF 0x80 0x00 0x00: -1 as Float, 191 as Byte, bit 7 set and bit 6 clear.
            foreach (string area in new[] { "DB", "M", "I", "Q" })
            {
                TestPlc.Put(Ip, area, 5, 12, 0xBF, 0x80, 0x00, 0x00);
                TestPlc.Put(Ip, area, 5, 100, 0xBF, 0x80, 0x00, 0x00);
            }
        }

        /// <summary>
        /// Worked values: 0xBF80 is Word 49024 and Short 49024 - 65536 = -16512; 0xBF800000 is
        /// DWord 3212836864 and Long -1082130432. An unknown area letter or a negative byte index
        /// gives no SendPack, so the read returns null.
        /// </summary>
        [Theory]
        [InlineData("DB5[12].7", "Bool", "1")]
        [InlineData("DB5[100].6", "Bool", "0")]
        [InlineData("DB5[12]", "Byte", "191")]
        [InlineData("DB5[100]", "Byte", "191")]
        [InlineData("DB5[12]", "Word", "49024")]
        [InlineData("DB5[100]", "Short", "-16512")]
        [InlineData("DB5[12]", "DWord", "3212836864")]
        [InlineData("DB5[100]", "Float", "-1")]
        [InlineData("MB[12].6", "Bool", "0")]
        [InlineData("MB[100].7", "Bool", "1")]
        [InlineData("MB[12]", "Byte", "191")]
        [InlineData("MB[100]", "Byte", "191")]
        [InlineData("MB[12]", "Short", "-16512")]
        [InlineData("MB[100]", "Word", "49024")]
        [InlineData("MB[12]", "Long", "-1082130432")]
        [InlineData("MB[100]", "Float", "-1")]
        [InlineData("IB[12].7", "Bool", "1")]
        [InlineData("IB[100].6", "Bool", "0")]
        [InlineData("IB[12]", "Byte", "191")]
        [InlineData("IB[100]", "Byte", "191")]
        [InlineData("IB[12]", "Word", "49024")]
        [InlineData("IB[100]", "Short", "-16512")]
        [InlineData("IB[12]", "Float", "-1")]
        [InlineData("IB[100]", "DWord", "3212836864")]
        [InlineData("QB[12].6", "Bool", "0")]
        [InlineData("QB[100].7", "Bool", "1")]
        [InlineData("QB[12]", "Byte", "191")]
        [InlineData("QB[100]", "Byte", "191")]
        [InlineData("QB[12]", "Short", "-16512")]
        [InlineData("QB[100]", "Word", "49024")]
        [InlineData("QB[12]", "DWord", "3212836864")]
        [InlineData("QB[100]", "Long", "-1082130432")]
        [InlineData("XB[12]", "Byte", null)]
        [InlineData("MB[-1]", "Byte", null)]
        public void Read_serves_each_area_and_type_from_its_range_or_from_the_PLC(string address, string type, string expected)
        {
            ATDriver driver = new ATDriver { DeviceID = Device };
            Assert.Equal(expected, TestPlc.Read(driver, address, type));
        }

        [Fact]
        public void A_word_that_ends_past_its_range_is_read_whole_from_the_PLC()
        {
            TestPlc.Put(Ip, "M", 0, 29, 0x01, 0x02);
            ATDriver driver = new ATDriver { DeviceID = Device };
            // Bytes 29 and 30 cross the range end at 29; 0x0102 = 258 shows that both bytes came
            // from the PLC.
            Assert.Equal("258", TestPlc.Read(driver, "MB[29]", "Word"));
        }

        [Fact]
        public void Ranges_keep_their_cached_bytes_until_Count_address_changes_refresh_them()
        {
            TestPlc.Put(Ip, "Q", 0, 20, 1);
            // Count 2, with one Q range over bytes 10 to 29.
            ATDriver driver = new ATDriver { DeviceID = TestPlc.DeviceID(Ip, 2, q1: "1*10*29") };
            Assert.Equal("1", TestPlc.Read(driver, "QB[20]", "Byte"));
            TestPlc.Put(Ip, "Q", 0, 20, 2);
            // The PLC now holds 2, but the range still serves its cached 1.
            Assert.Equal("1", TestPlc.Read(driver, "QB[20]", "Byte"));
            // The second address change reaches Count 2 and re-reads every range.
            TestPlc.Read(driver, "QB[21]", "Byte");
            Assert.Equal("2", TestPlc.Read(driver, "QB[20]", "Byte"));
        }
    }
}
