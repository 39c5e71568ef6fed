/*
 * Licence provider of the Solvonex components. The key is found as .NET's LicFileLicenseProvider
 * finds it (the key saved in the program at run time, the component's .lic file beside the
 * assembly at design time); a licence is granted only when the derived provider's LicenseKeyValid
 * accepts that key. No key at all is never valid.
 */
using System;
using System.ComponentModel;

namespace Solvonex.Licensing
{
	public abstract class SolvonexLicenseProvider : LicFileLicenseProvider
	{
		protected abstract bool LicenseKeyValid(Type type, string licensekey);

		protected override bool IsKeyValid(string key, Type type)
		{
			return key != null && LicenseKeyValid(type, key);
		}
	}
}
