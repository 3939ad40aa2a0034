// Stand-in for the Snap7 client library (namespace Snap7), which no registry serves here, with
// only the members S7EthernetClient calls. The PLC is a device, so its plain stand-in lives here
// too: no network is used; each address string has one memory, kept in this process and shared
// by every S7Client connected to that address, with the areas DB n, M (markers), I (inputs) and
// Q (outputs) of 65,536 bytes each, zero at start.
using System;
using System.Collections.Generic;
using System.Net;

namespace Snap7
{
    public class S7Client
    {
        private const int ErrNotConnected = 1;
        private const int ErrOutOfRange = 2;
        private const int ErrInvalidAddress = 3;
        private const int AreaSize = 65536;

        private class Plc
        {
            public readonly Dictionary<int, byte[]> DB = new Dictionary<int, byte[]>();
            public readonly byte[] M = new byte[AreaSize];
            public readonly byte[] I = new byte[AreaSize];
            public readonly byte[] Q = new byte[AreaSize];
        }

        private static readonly Dictionary<string, Plc> plcs = new Dictionary<string, Plc>();
        private Plc plc;

        /// <summary>Connects to the PLC at an IP address; rack and slot select nothing here.</summary>
        public int ConnectTo(string address, int rack, int slot)
        {
            // This stub succeeds for any text that parses as an IP address and opens no
            // connection, unlike Snap7, which connects over the network and fails when no PLC
            // answers.
            IPAddress ip;
            if (address == null || !IPAddress.TryParse(address, out ip))
            {
                plc = null;
                return ErrInvalidAddress;
            }
            lock (plcs)
            {
                if (!plcs.TryGetValue(address, out plc))
                {
                    plc = new Plc();
                    plcs.Add(address, plc);
                }
            }
            return 0;
        }

        public bool Connected()
        {
            return plc != null;
        }

        public int Disconnect()
        {
            plc = null;
            return 0;
        }

        public int DBRead(int dbNumber, int start, int size, byte[] buffer)
        {
            return Transfer(DBArea(dbNumber), start, size, buffer, false);
        }

        public int DBWrite(int dbNumber, int start, int size, byte[] buffer)
        {
            return Transfer(DBArea(dbNumber), start, size, buffer, true);
        }

        public int MBRead(int start, int size, byte[] buffer)
        {
            return Transfer(plc?.M, start, size, buffer, false);
        }

        public int MBWrite(int start, int size, byte[] buffer)
        {
            return Transfer(plc?.M, start, size, buffer, true);
        }

        public int EBRead(int start, int size, byte[] buffer)
        {
            return Transfer(plc?.I, start, size, buffer, false);
        }

        public int EBWrite(int start, int size, byte[] buffer)
        {
            return Transfer(plc?.I, start, size, buffer, true);
        }

        public int ABRead(int start, int size, byte[] buffer)
        {
            return Transfer(plc?.Q, start, size, buffer, false);
        }

        public int ABWrite(int start, int size, byte[] buffer)
        {
            return Transfer(plc?.Q, start, size, buffer, true);
        }

        /// <summary>
        /// This stub creates any DB number on first access, zero-filled with 65,536 bytes, whereas
        /// a real PLC answers with an error for a data block it does not hold.
        /// </summary>
        private byte[] DBArea(int dbNumber)
        {
            Plc current = plc;
            if (current == null) return null;
            lock (current)
            {
                byte[] area;
                if (!current.DB.TryGetValue(dbNumber, out area))
                {
                    area = new byte[AreaSize];
                    current.DB.Add(dbNumber, area);
                }
                return area;
            }
        }

        private static int Transfer(byte[] area, int start, int size, byte[] buffer, bool write)
        {
            if (area == null) return ErrNotConnected;
            if (start < 0 || size < 0 || start + size > AreaSize || size > buffer.Length) return ErrOutOfRange;
            lock (area)
            {
                if (write) Array.Copy(buffer, 0, area, start, size);
                else Array.Copy(area, start, buffer, 0, size);
            }
            return 0;
        }
    }

    /// <summary>
    /// Reads and writes values in a PLC buffer, high byte first; bit 0 is the least significant.
    /// </summary>
    public static class S7
    {
        public static bool GetBitAt(byte[] buffer, int pos, int bit)
        {
            return (buffer[pos] & (1 << bit)) != 0;
        }

        public static void SetBitAt(ref byte[] buffer, int pos, int bit, bool value)
        {
            if (value) buffer[pos] |= (byte)(1 << bit);
            else buffer[pos] &= (byte)~(1 << bit);
        }

        public static ushort GetWordAt(byte[] buffer, int pos)
        {
            return (ushort)(buffer[pos] << 8 | buffer[pos + 1]);
        }

        public static void SetWordAt(byte[] buffer, int pos, ushort value)
        {
            buffer[pos] = (byte)(value >> 8);
            buffer[pos + 1] = (byte)value;
        }

        public static short GetIntAt(byte[] buffer, int pos)
        {
            return (short)GetWordAt(buffer, pos);
        }

        public static void SetIntAt(byte[] buffer, int pos, short value)
        {
            SetWordAt(buffer, pos, (ushort)value);
        }

        public static uint GetDWordAt(byte[] buffer, int pos)
        {
            return (uint)GetWordAt(buffer, pos) << 16 | GetWordAt(buffer, pos + 2);
        }

        public static void SetDWordAt(byte[] buffer, int pos, uint value)
        {
            SetWordAt(buffer, pos, (ushort)(value >> 16));
            SetWordAt(buffer, pos + 2, (ushort)value);
        }

        public static int GetDIntAt(byte[] buffer, int pos)
        {
            return (int)GetDWordAt(buffer, pos);
        }

        public static void SetDIntAt(byte[] buffer, int pos, int value)
        {
            SetDWordAt(buffer, pos, (uint)value);
        }

        public static float GetRealAt(byte[] buffer, int pos)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(GetDWordAt(buffer, pos)), 0);
        }

        public static void SetRealAt(byte[] buffer, int pos, float value)
        {
            SetDWordAt(buffer, pos, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }
    }
}
