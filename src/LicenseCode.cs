using System.Windows.Forms;
using Snap7;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;

namespace S7EthernetClient
{
    /// <summary>
    /// Result codes of the licence check; the numbers are fixed values, so keep them unchanged.
    /// </summary>
    public enum LicenseCode//授权码
    {
        OK = 0,//授权正常
        NOTFOUND = 1,//授权文件不存在
        FAIL = 2,//授权文件错误
        INCORECTKEY = 3,//serial key not accepted
    }
}
