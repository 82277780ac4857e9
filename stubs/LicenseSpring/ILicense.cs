// Stand-in for the licensing SDK's licence; the refusing stand-in manager never hands one out.
namespace LicenseSpring
{
    using System;

    public interface ILicense
    {
        LicenseType Type { get; }

        bool IsActive { get; }

        DateTime MaintenancePeriod { get; }

        string Key { get; }
    }
}
