/*
 * Reads a per-device flag under the current user's registry key, first recording it when set is
 * true; the result is true only when the stored value is 1.
 */
using Microsoft.Win32;

namespace GarlanixUIUtilities.Helpers
{
    public static class RegistryHelper
    {
        public static bool HasSeenPluginTutorial(uint devId, bool set)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\FenleRix\" + devId.ToString("x")))
            {
                if (set)
                {
                    key.SetValue("PluginTutorialSeen", 1);
                }

                // A value that was never written reads as the default 0, so a first call with set
                // false returns false.
                return (int)key.GetValue("PluginTutorialSeen", 0) == 1;
            }
        }
    }
}
