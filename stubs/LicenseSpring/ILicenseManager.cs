// Stand-in for the licensing SDK's manager interface.
namespace LicenseSpring
{
    public interface ILicenseManager
    {
        ILicense CurrentLicense { get; }

        void Initialize(LicenseSpringConfiguration configuration);

        string GetTrialKey(string email);

        ILicense ActivateLicense(string licenseKey);

        void DeactivateLicense(string licenseKey);
    }
}
