/*
 * An app profile's guid and its display name, as listed in the profile strip.
 */
namespace GarlanixUIUtilities.Models
{
    public class AppProfile
    {
        public string UniqueId { get; set; }
        public string Name { get; set; }
    }
}
