/*
 * Accepts a license key only for the OPCData type. The key's bytes in the system default encoding
 * are hashed with SHA1, formatted by BitConverter as hyphen-separated uppercase hex pairs, and
 * compared with one fixed hash string; every other type returns false.
 */
using System;
using System.Text;
using System.Windows;
using Solvonex.Licensing;
using Solvonex.OPC;
using System.Security.Cryptography;
using System.IO;

namespace Solvonex.OPC
{
    public class SolvonexLicenseProviderOPC : SolvonexLicenseProvider
    {
        protected override bool LicenseKeyValid(Type type, string licensekey)
        {
            HashAlgorithm myHash = HashAlgorithm.Create("SHA1");
            
            

            // A null key makes GetBytes throw ArgumentNullException instead of returning false.
            byte[] aBytes = myHash.ComputeHash(System.Text.Encoding.Default.GetBytes(licensekey));
            string hashString2 = BitConverter.ToString(aBytes);


            if ((type == typeof(OPCData)))
            {
                if (hashString2 == "40-1A-C0-91-A2-74-2F-26-94-9B-A1-4A-13-E5-BF-75-B9-5D-15-70") return true;

            }
            
            return false;
        }

    }

}
