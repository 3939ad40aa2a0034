namespace S7EthernetClient
{
    /// <summary>
    /// What a licence check is about: the serial key, the product and this computer's ID.
    /// </summary>
    public class LicenseParametter
    {
        public string SerialKey { get; set; }
        public string Product { get; set; }
        public string ComputerID { get; set; }
    }
}
