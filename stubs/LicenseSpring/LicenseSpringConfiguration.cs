// Stand-in for the licensing SDK's configuration: the keys and the licence file it names are
// for a licence server that cannot be reached here, so none of them is kept or read.
namespace LicenseSpring
{
    public class LicenseSpringConfiguration
    {
        public LicenseSpringConfiguration(string apiKey, string sharedKey, string productCode, string appName, string appVersion, string licenseFilePath)
        {
        }
    }
}
