/*
 * Holds one Snap7 S7Client for a PLC described by a "host|rack|slot" string, and records in
 * Connected whether the last Connect call succeeded; Dispose only disconnects.
 */
using System;
using Snap7;

namespace S7EthernetClient
{
    public class Device:IDisposable
    {
        private string deviceAdd;
        public string DeviceID { get; set; }
        public bool Connected { get; set; }
        public int BadCount { get; set; } = 0;
        public S7Client S7Client;
        public Device(string DeviceAdd) 
        {
            try
            {
                S7Client = new S7Client();
                deviceAdd = DeviceAdd;
            }
            catch
            {
                Connected = false;
            }
        }

        public void Connect()
        {
            try
            {
                // Field 0 is the host, and fields 1 and 2 become the Int16 rack and slot, e.g.
                // "host|0|1"; ConnectTo returns 0 on success.
                int result = S7Client.ConnectTo(deviceAdd.Split('|')[0], Convert.ToInt16(deviceAdd.Split('|')[1]), Convert.ToInt16(deviceAdd.Split('|')[2]));
                if (result == 0)
                    Connected = true;
                else
                    Connected = false;
            }
            catch
            {
                // A missing field or a non-numeric rack or slot throws here and is reported as
                // Connected = false.
                Connected = false;
            }
        }

        public void Disconnect()
        {
            S7Client.Disconnect();
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
