// Stand-in for the licensing SDK's licence types.
namespace LicenseSpring
{
    public enum LicenseType
    {
        Trial,
        Permanent
    }
}
