// Stand-ins for ILStandardLIB (application name, token reading), the licence service (Licensing: always
// refuses) and Activatar's licence controller (keeps the number of concurrent users).
using System;

namespace ILStandardLIB
{
    public static class ilStandardLIB
    {
        public static string ApplicationName;

        public static string ReadToken(string name, string text, string sep = ";")
        {
            return ILVSLib.ilLIB.ReadToken(name, text, sep);
        }
    }
}

namespace Licensing
{
    public class LicenseIntf
    {
        public bool CheckLicense(string param)
        {
            return false;
        }
    }

    public static class ampLicensing
    {
        /// <summary>
        /// The licence server's session log: refuses, and says on standard error what it was given
        /// </summary>
        public static bool StoreLog(string kind, string instId, bool wait)
        {
            Console.Error.WriteLine($"StoreLog {kind} {instId} refused");
            return false;
        }
    }
}

namespace Activatar
{
    public class LicenseController
    {
        public static LicenseController LicCtrl = new LicenseController();
        public ProductInfo PrdctInfo = new ProductInfo();
    }

    public class ProductInfo
    {
        public int ConcurrentUsersNo { get; private set; }

        public void SetConcurrentUsersNo(int number)
        {
            ConcurrentUsersNo = number;
        }
    }
}
