// Stand-in for the SCADA host's interface assembly (namespace ATDriver_Server), which cannot be
// had here. It holds only what S7EthernetClient and the example host use: the driver members the
// host calls through IATDriver, the SendPack a tag value travels in, and the two enumerations the
// driver names.
using System.Windows.Forms;

namespace ATDriver_Server
{
    public interface IATDriver
    {
        string ChannelAddress { get; set; }
        string DeviceName { get; set; }
        string DeviceID { get; set; }
        string TagAddress { get; set; }
        string TagType { get; set; }
        string DeviceNameDesignMode { get; }
        string DeviceIDDesignMode { get; }
        string TagAddressDesignMode { get; }
        string TagTypeDesignMode { get; }
        UserControl ctlChannelAddress { get; }
        UserControl ctlDeviceDesign { get; }
        UserControl ctlTagDesign { get; }
        SendPack Read();
        string Write(SendPack sendPack);
        bool Disconnect();
    }

    /// <summary>One tag request or answer between the host and a driver.</summary>
    public class SendPack
    {
        public string ChannelAddress;
        public string DeviceID;
        public string TagAddress;
        public string TagType;
        public string Value;
    }

    /// <summary>The driver only stores a value of this type; no member is named.</summary>
    public enum ErrorCodes
    {
    }

    public enum ATDriverTypes
    {
        DTAMH_Driver
    }
}
