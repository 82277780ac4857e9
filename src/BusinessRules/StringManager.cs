/*
 * Looks up localized strings by key from the application's Resources, creating the ResourceManager
 * on first call and reusing it afterwards; an unknown key returns null.
 */
using System.Text;
using TeltaTec.Properties;

namespace TeltaTec.BusinessRules
{
    public static class StringManager
    {
        static System.Resources.ResourceManager _resourceManager = null;

        public static string GetString(string identifier)
        {
            if (_resourceManager == null)
            {
                _resourceManager = new System.Resources.ResourceManager(typeof(Properties.Resources));
            }

            return _resourceManager.GetString(identifier);
        }
    }
}
