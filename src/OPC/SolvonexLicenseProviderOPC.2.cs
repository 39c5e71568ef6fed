using System;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;

using Solvonex.Licensing;

namespace Solvonex.OPC
{
    /// <summary>
    /// Solvonex Licensing system for the OPC controls
    /// </summary>
    public class SolvonexLicenseProviderOPC : SolvonexLicenseProvider
    {
        protected override bool LicenseKeyValid(Type type, string licensekey)
        {
            HashAlgorithm hash = new SHA1CryptoServiceProvider();
            byte[] data = hash.ComputeHash(Encoding.Default.GetBytes(licensekey));
            string result = BitConverter.ToString(data);

            if (type == typeof(OPCData))
            {
                if (result == "40-1A-C0-91-A2-74-2F-26-94-9B-A1-4A-13-E5-BF-75-B9-5D-15-70") return true;
            }

            return false;
        }
    }
}
