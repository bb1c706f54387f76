/*
 * Stand-in for the product's licence check (LicenseStore, RuntimeLicenseProvider and
 * RuntimeLicenseContext), which is not part of this source. It holds no key and grants none:
 * every check is refused.
 */
using System;
using System.ComponentModel;

namespace DataAccess
{
    /// <summary>Grants no licence, so LicenseManager.Validate throws LicenseException.</summary>
    public class RuntimeLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return null;
        }
    }

    public class RuntimeLicenseContext : LicenseContext
    {
    }

    public static class LicenseStore
    {
        /// <summary>Looks up the runtime key for a product; there is none.</summary>
        public static string Si(int product, Type type, ref int evalMethod)
        {
            throw new LicenseException(type);
        }

        /// <summary>Checks a runtime key; every key is refused.</summary>
        public static void D(int product, Type type, string key, ref int evalMethod)
        {
            throw new LicenseException(type);
        }
    }
}
