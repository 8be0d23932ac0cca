// Stand-in for the licensing library's enums (the real library is not available here).

using System;

namespace TeltaTia
{
    /// <summary>
    /// Result of a licence check; the flags may be combined.
    /// </summary>
    [Flags]
    public enum LicenseStatusEnum
    {
        Unknown = 0,
        Success = 1,
        Licensed = 2,
        Expired = 4,
        InSupport = 8,
        MaintenanceExceeded = 16,
        InvalidProductKey = 32
    }
}

namespace TeltaTia.LicensingUtil
{
    public enum ProductTypeEnum
    {
        DataCollectionCube
    }
}
