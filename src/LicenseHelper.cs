/*
 * Checks a product serial key against a remote HTTP service and stores an accepted key in a hidden
 * License folder under one of two fixed install roots, so it can be checked again from disk later.
 * CheckLicenseAndCreateFileLic activates a key: it makes sure the folder exists, asks the service,
 * and on OK writes the key to a file named after the product. CheckLicenseFromFileLic reads that
 * file back and sends its contents to the service again. The three check methods catch every
 * exception and return a LicenseCode instead of throwing.
 */
using System;
using System.Net.Http;

namespace S7EthernetClient
{
    public static class LicenseHelper
    {
        /// <summary>
        /// Placeholders are filled in order with serial key, product and computer ID; the values
        /// are inserted into the query string as given, without escaping.
        /// </summary>
        private const string REQUEST_URI = @"http://203.0.113.37/license/api/license?serialkey={0}&product={1}&computerid={2}";
        /// <summary>
        /// The 64-bit root is always tried before the x86 root, both here and in the file paths
        /// built below.
        /// </summary>
        private const string LICENSE_FOLDER_PATH = @"C:\Program Files\CalreZa";
        private const string LICENSE_FOLDER_PATH_x86 = @"C:\Program Files (x86)\CalreZa";

        /// <summary>
        /// Create license folder if not exists
        /// </summary>
        /// <returns></returns>
        public static bool CreateLicenseFolderIfNotExists()
        {
            // Only the first existing root is used, so on a machine where both roots exist the x86
            // one is never touched.
            if (System.IO.Directory.Exists(LICENSE_FOLDER_PATH))
            {
                if (!System.IO.Directory.Exists(LICENSE_FOLDER_PATH + @"\License"))
                {
                    System.IO.DirectoryInfo directory = System.IO.Directory.CreateDirectory(LICENSE_FOLDER_PATH + @"\License");
                    // The subfolder is marked hidden as well as a directory; this runs only when
                    // the folder is newly created.
                    if (directory != null) directory.Attributes = System.IO.FileAttributes.Directory | System.IO.FileAttributes.Hidden;
                }
            }
            else if (System.IO.Directory.Exists(LICENSE_FOLDER_PATH_x86))
            {
                if (!System.IO.Directory.Exists(LICENSE_FOLDER_PATH_x86 + @"\License"))
                {
                    System.IO.DirectoryInfo directory = System.IO.Directory.CreateDirectory(LICENSE_FOLDER_PATH_x86 + @"\License");
                    if (directory != null) directory.Attributes = System.IO.FileAttributes.Directory | System.IO.FileAttributes.Hidden;
                }
            }
            else
            {
                return false;
            }
            // Returns true whether the License folder was just created or already existed; false
            // means neither root exists.
            return true;
        }

        /// <summary>
        /// Check license from API
        /// </summary>
        /// <param name="parametter"></param>
        /// <returns></returns>
        public static LicenseCode CheckLicenseFromAPI(LicenseParametter parametter)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var requestStr = string.Format(REQUEST_URI, parametter.SerialKey, parametter.Product, parametter.ComputerID);
                    var response = client.GetStringAsync(requestStr);
                    // Blocks for up to 10 seconds. If the request is still running after that,
                    // IsCompleted is false and the result below is INCORECTKEY rather than FAIL.
                    response.Wait(10000);
                    if (response.IsCompleted)
                        return (response.Result.Replace('"', ' ').Trim() == parametter.ComputerID) ? LicenseCode.OK : LicenseCode.INCORECTKEY;
                    return LicenseCode.INCORECTKEY;
                }
            }
            catch
            {
                // Network errors, a faulted task and a null parameter all end here.
                return LicenseCode.FAIL;
            }
        }

        /// <summary>
        /// Check license and create file lic
        /// </summary>
        /// <param name="parametter"></param>
        /// <returns></returns>
        public static LicenseCode CheckLicenseAndCreateFileLic(LicenseParametter parametter)
        {
            try
            {
                // NOTFOUND here means neither install root exists; nothing is sent to the service.
                if (!CreateLicenseFolderIfNotExists()) return LicenseCode.NOTFOUND;

                var respone = CheckLicenseFromAPI(new LicenseParametter()
                {
                    SerialKey = parametter.SerialKey,
                    Product = parametter.Product,
                    ComputerID = parametter.ComputerID
                });

                // Every non-OK answer from the service, including INCORECTKEY, is reported to the
                // caller as FAIL, and no file is written.
                if (respone != LicenseCode.OK) return LicenseCode.FAIL;
                var filePath = string.Empty;

                if (System.IO.Directory.Exists(LICENSE_FOLDER_PATH))
                {
                    filePath = LICENSE_FOLDER_PATH + @"\License\" + parametter.Product + ".lic";
                    // Overwrites any existing key file for the same product; a write failure such
                    // as missing permission falls into the catch and returns FAIL.
                    System.IO.File.WriteAllText(filePath, parametter.SerialKey);
                }
                else if (System.IO.Directory.Exists(LICENSE_FOLDER_PATH_x86))
                {
                    filePath = LICENSE_FOLDER_PATH_x86 + @"\License\" + parametter.Product + ".lic";
                    System.IO.File.WriteAllText(filePath, parametter.SerialKey);
                }
                else
                    return LicenseCode.NOTFOUND;
                // Always OK at this point, because of the check above.
                return respone;
            }
            catch
            {
                return LicenseCode.FAIL;
            }
        }

        /// <summary>
        /// Check license from file lic
        /// </summary>
        /// <param name="parametter"></param>
        /// <returns></returns>
        public static LicenseCode CheckLicenseFromFileLic(LicenseParametter parametter)
        {
            try
            {
                if (!CreateLicenseFolderIfNotExists()) return LicenseCode.NOTFOUND;
                var filePath = string.Empty;

                // The 64-bit path is tried first; if its file is missing, the x86 path is tried
                // next, whichever root the folder step used.
                filePath = LICENSE_FOLDER_PATH + @"\License\" + parametter.Product + ".lic";
                if (System.IO.File.Exists(filePath))
                {
                    // The whole file content is sent as the key, so stray whitespace written by
                    // other tools would become part of it.
                    string serialKey = System.IO.File.ReadAllText(filePath);
                    var respone = CheckLicenseFromAPI(new LicenseParametter()
                    {
                        SerialKey = serialKey,
                        Product = parametter.Product,
                        ComputerID = parametter.ComputerID
                    });

                    return respone;
                }

                filePath = LICENSE_FOLDER_PATH_x86 + @"\License\" + parametter.Product + ".lic";
                if (System.IO.File.Exists(filePath))
                {
                    string serialKey = System.IO.File.ReadAllText(filePath);
                    var respone = CheckLicenseFromAPI(new LicenseParametter()
                    {
                        SerialKey = serialKey,
                        Product = parametter.Product,
                        ComputerID = parametter.ComputerID
                    });

                    return respone;
                }

                // Either no root exists or no key file for this product exists under either root.
                return LicenseCode.NOTFOUND;
            }
            catch
            {
                return LicenseCode.FAIL;
            }
        }
    }
}
