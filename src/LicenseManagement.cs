using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace S7EthernetClient
{
    /// <summary>
    /// Checks the driver's licence once, on the first Read, without holding that Read up.
    /// </summary>
    public class LicenseManagement
    {
        private const string PRODUCT = "S7EthernetClient";

        public static readonly LicenseManagement Instance = new LicenseManagement();

        private int started = 0;

        /// <summary>
        /// The first call starts the check on a background thread; later calls return at once.
        /// </summary>
        public void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1) return;
            Thread thread = new Thread(CheckLicense);
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Without a valid licence the user is shown frmLicense, to enter a serial key or skip.
        /// </summary>
        private void CheckLicense()
        {
            string computerID = ComputerID();
            LicenseCode result = LicenseHelper.CheckLicenseFromFileLic(new LicenseParametter
            {
                Product = PRODUCT,
                ComputerID = computerID
            });
            if (result != LicenseCode.OK)
            {
                using (frmLicense form = new frmLicense(PRODUCT, computerID))
                {
                    form.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The physical address of this computer's first network interface that has one.
        /// </summary>
        private static string ComputerID()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault(address => address.Length > 0) ?? string.Empty;
        }
    }
}
