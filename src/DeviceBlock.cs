/*
 * Parses one device description string into twenty byte buffers, each with a start address and a
 * byte count, and for the first five also a block number. The caller sets DeviceID and then calls
 * init, which takes the fifth '|'-separated field, splits it on '*' and fills every Min*Add, *Num,
 * DBnumber and buffer field from fixed token positions. The five DB groups use four tokens each
 * (positions 0-19), while the MB, QB and IB groups use three each (20-34, 35-49, 50-64), so the
 * field needs at least 64 tokens, and 65 when the last IB flag is "1".
 */
using System;

namespace S7EthernetClient
{
    public class DeviceBlock
    {
        /// <summary>
        /// Must be assigned before init runs; init reads only its field at index 4, so it needs at
        /// least five '|'-separated fields or init throws IndexOutOfRangeException.
        /// </summary>
        public string DeviceID;
        public int readCount = 0;
        public int countTimes = 10;
        public string dichi_cu;

        /// <summary>
        /// Each DB group n holds a start address (MinDBAddn), a byte count (DBNumn), a block number
        /// (DBnumbern, an int but filled from a UInt16, so 0-65535) and a buffer of exactly DBNumn
        /// bytes; init writes all four together.
        /// </summary>
        public ushort MinDBAdd1;
        public ushort DBNum1;
        public int DBnumber1;
        public byte[] DB1;

        public ushort MinDBAdd2;
        public ushort DBNum2;
        public int DBnumber2;
        public byte[] DB2;

        public ushort MinDBAdd3;
        public ushort DBNum3;
        public int DBnumber3;
        public byte[] DB3;

        public ushort MinDBAdd4;
        public ushort DBNum4;
        public int DBnumber4;
        public byte[] DB4;

        public ushort MinDBAdd5;
        public ushort DBNum5;
        public int DBnumber5;
        public byte[] DB5;

        /// <summary>
        /// The MB, QB and IB groups follow the DB pattern without a block number: a start address,
        /// a byte count and a buffer sized to that count.
        /// </summary>
        public ushort MinMBAdd1;
        public ushort MBNum1;
        public byte[] MB1;
        public ushort MinMBAdd2;
        public ushort MBNum2;
        public byte[] MB2;
        public ushort MinMBAdd3;
        public ushort MBNum3;
        public byte[] MB3;
        public ushort MinMBAdd4;
        public ushort MBNum4;
        public byte[] MB4;
        public ushort MinMBAdd5;
        public ushort MBNum5;
        public byte[] MB5;

        public ushort MinQBAdd1;
        public ushort QBNum1;
        public byte[] QB1;
        public ushort MinQBAdd2;
        public ushort QBNum2;
        public byte[] QB2;
        public ushort MinQBAdd3;
        public ushort QBNum3;
        public byte[] QB3;
        public ushort MinQBAdd4;
        public ushort QBNum4;
        public byte[] QB4;
        public ushort MinQBAdd5;
        public ushort QBNum5;
        public byte[] QB5;

        public ushort MinIBAdd1;
        public ushort IBNum1;
        public byte[] IB1;
        public ushort MinIBAdd2;
        public ushort IBNum2;
        public byte[] IB2;
        public ushort MinIBAdd3;
        public ushort IBNum3;
        public byte[] IB3;
        public ushort MinIBAdd4;
        public ushort IBNum4;
        public byte[] IB4;
        public ushort MinIBAdd5;
        public ushort IBNum5;
        public byte[] IB5;
        /// <summary>
        /// Rebuilds every group from DeviceID on each call, replacing the previous buffers with new
        /// zero-filled arrays. Every group follows the same steps: when its flag token is exactly
        /// "1" the count is end - start + 1, otherwise the count is 1, and the start token is
        /// parsed in both cases.
        /// </summary>
        public void init()
        {
            // Tokens 0-3 are the flag, start, end and block number for DB group 1; any flag text
            // other than "1", including an empty token, selects the single-byte case.
            if (DeviceID.Split('|')[4].Split('*')[0] == "1")
            {
                // Example: tokens "1*10*13*5" give 13 - 10 + 1 = 4 bytes. The UInt16 values are
                // subtracted as int, so end = start - 1 yields 0 and a zero-length buffer, while a
                // smaller end goes negative and the outer Convert.ToUInt16 throws
                // OverflowException.
                DBNum1 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[2]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[1]) + 1);
            }    
            else
            {
                DBNum1 = 1;
            }
            // This is parsed even when the flag is off, so tokens 1 and 3 must always be valid
            // numbers; Convert.ToUInt16 throws FormatException on non-numeric text and
            // OverflowException above 65535.
            MinDBAdd1 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[1]);
            // In the example above, this sets DBnumber1 to 5, with MinDBAdd1 at 10 and DB1 a new
            // four-byte array.
            DBnumber1 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[3]);
            DB1 = new byte[DBNum1];
            // DB groups 2-5 repeat the same steps at tokens 4-7, 8-11, 12-15 and 16-19, with each
            // group starting four positions after the previous one.
            if (DeviceID.Split('|')[4].Split('*')[4] == "1")
            {
                DBNum2 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[6]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[5]) + 1);
            }
            else
            {
                DBNum2 = 1;
            }
            MinDBAdd2 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[5]);
            DBnumber2 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[7]);
            DB2 = new byte[DBNum2];
            if (DeviceID.Split('|')[4].Split('*')[8] == "1")
            {
                DBNum3 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[10]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[9]) + 1);
            }
            else
            {
                DBNum3 = 1;
            }
            MinDBAdd3 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[9]);
            DBnumber3 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[11]);
            DB3 = new byte[DBNum3];
            if (DeviceID.Split('|')[4].Split('*')[12] == "1")
            {
                DBNum4 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[14]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[13]) + 1);
            }
            else
            {
                DBNum4 = 1;
            }
            MinDBAdd4 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[13]);
            DBnumber4 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[15]);
            DB4 = new byte[DBNum4];
            if (DeviceID.Split('|')[4].Split('*')[16] == "1")
            {
                DBNum5 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[18]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[17]) + 1);
            }
            else
            {
                DBNum5 = 1;
            }
            MinDBAdd5 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[17]);
            DBnumber5 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[19]);
            DB5 = new byte[DBNum5];

            // From token 20 on, the groups shrink to three tokens (flag, start, end) because MB,
            // QB and IB carry no block number; MB groups 1-5 sit at 20-22, 23-25, 26-28, 29-31 and
            // 32-34.
            if (DeviceID.Split('|')[4].Split('*')[20] == "1")
            {
                MBNum1 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[22]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[21]) + 1);
            }
            else
            {
                MBNum1 = 1;
            }
            // With the flag off, as in "0*7*9", MBNum1 stays 1 and MinMBAdd1 is 7; the end token
            // is not parsed, but its slot must still be present so that later positions line up.
            MinMBAdd1 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[21]);
            MB1 = new byte[MBNum1];


            if (DeviceID.Split('|')[4].Split('*')[23] == "1")
            {
                MBNum2 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[25]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[24]) + 1);
            }
            else
            {
                MBNum2 = 1;
            }
            MinMBAdd2 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[24]);
            MB2 = new byte[MBNum2];

            if (DeviceID.Split('|')[4].Split('*')[26] == "1")
            {
                MBNum3 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[28]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[27]) + 1);
            }
            else
            {
                MBNum3 = 1;
            }
            MinMBAdd3 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[27]);
            MB3 = new byte[MBNum3];

            if (DeviceID.Split('|')[4].Split('*')[29] == "1")
            {
                MBNum4 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[31]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[30]) + 1);
            }
            else
            {
                MBNum4 = 1;
            }
            MinMBAdd4 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[30]);
            MB4 = new byte[MBNum4];

            if (DeviceID.Split('|')[4].Split('*')[32] == "1")
            {
                MBNum5 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[34]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[33]) + 1);
            }
            else
            {
                MBNum5 = 1;
            }
            MinMBAdd5 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[33]);
            MB5 = new byte[MBNum5];

            // QB groups 1-5 use tokens 35-37, 38-40, 41-43, 44-46 and 47-49 in the same flag,
            // start, end order.
            if (DeviceID.Split('|')[4].Split('*')[35] == "1")
            {
                QBNum1 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[37]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[36]) + 1);
            }
            else
            {
                QBNum1 = 1;
            }
            MinQBAdd1 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[36]);
            QB1 = new byte[QBNum1];

            if (DeviceID.Split('|')[4].Split('*')[38] == "1")
            {
                QBNum2 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[40]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[39]) + 1);
            }
            else
            {
                QBNum2 = 1;
            }
            MinQBAdd2 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[39]);
            QB2 = new byte[QBNum2];

            if (DeviceID.Split('|')[4].Split('*')[41] == "1")
            {
                QBNum3 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[43]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[42]) + 1);
            }
            else
            {
                QBNum3 = 1;
            }
            MinQBAdd3 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[42]);
            QB3 = new byte[QBNum3];

            if (DeviceID.Split('|')[4].Split('*')[44] == "1")
            {
                QBNum4 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[46]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[45]) + 1);
            }
            else
            {
                QBNum4 = 1;
            }
            MinQBAdd4 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[45]);
            QB4 = new byte[QBNum4];

            if (DeviceID.Split('|')[4].Split('*')[47] == "1")
            {
                QBNum5 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[49]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[48]) + 1);
            }
            else
            {
                QBNum5 = 1;
            }
            MinQBAdd5 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[48]);
            QB5 = new byte[QBNum5];

            // IB groups 1-5 use tokens 50-52, 53-55, 56-58, 59-61 and 62-64; token 63 is the
            // highest position read unconditionally.
            if (DeviceID.Split('|')[4].Split('*')[50] == "1")
            {
                IBNum1 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[52]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[51]) + 1);
            }
            else
            {
                IBNum1 = 1;
            }
            MinIBAdd1 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[51]);
            IB1 = new byte[IBNum1];


            if (DeviceID.Split('|')[4].Split('*')[53] == "1")
            {
                IBNum2 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[55]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[54]) + 1);
            }
            else
            {
                IBNum2 = 1;
            }
            MinIBAdd2 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[54]);
            IB2 = new byte[IBNum2];

            if (DeviceID.Split('|')[4].Split('*')[56] == "1")
            {
                IBNum3 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[58]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[57]) + 1);
            }
            else
            {
                IBNum3 = 1;
            }
            MinIBAdd3 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[57]);
            IB3 = new byte[IBNum3];

            if (DeviceID.Split('|')[4].Split('*')[59] == "1")
            {
                IBNum4 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[61]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[60]) + 1);
            }
            else
            {
                IBNum4 = 1;
            }
            MinIBAdd4 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[60]);
            IB4 = new byte[IBNum4];

            if (DeviceID.Split('|')[4].Split('*')[62] == "1")
            {
                // Token 64 is read only here, when the last IB flag is "1", so this is the one
                // place where a 64-token field still throws IndexOutOfRangeException.
                IBNum5 = Convert.ToUInt16(Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[64]) - Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[63]) + 1);
            }
            else
            {
                IBNum5 = 1;
            }
            MinIBAdd5 = Convert.ToUInt16(DeviceID.Split('|')[4].Split('*')[63]);
            // IB5 is the last buffer allocated. An exception at any earlier step stops init
            // partway through, leaving earlier groups already replaced and later groups holding
            // their previous values.
            IB5 = new byte[IBNum5];

        }
    }
}
