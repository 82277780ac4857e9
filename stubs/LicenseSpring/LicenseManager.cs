// Stand-in for the licensing SDK's manager. It stands for the licence server, which cannot be
// reached here, so it always refuses: no licence is ever current, and every request that would go
// to the server throws. It reads and writes no key file.
namespace LicenseSpring
{
    using System;

    public class LicenseManager : ILicenseManager
    {
        private static readonly LicenseManager _instance = new LicenseManager();

        private LicenseManager()
        {
        }

        public static ILicenseManager GetInstance()
        {
            return _instance;
        }

        public ILicense CurrentLicense
        {
            get { return null; }
        }

        public void Initialize(LicenseSpringConfiguration configuration)
        {
        }

        public string GetTrialKey(string email)
        {
            throw Refused("trial key");
        }

        public ILicense ActivateLicense(string licenseKey)
        {
            throw Refused("activation");
        }

        public void DeactivateLicense(string licenseKey)
        {
            throw Refused("deactivation");
        }

        private static Exception Refused(string request)
        {
            return new InvalidOperationException("The licence server refused the " + request + " request.");
        }
    }
}
