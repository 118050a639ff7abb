/*
 * Public cleaners for location group names, forwarding to NameHelper: the Edit form keeps a
 * trailing space, the other trims.
 */
namespace VelriTro.Storage.Contract.Common
{
    public static class LocationGroupHelper
    {
        public static string CleanLocationGroupNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }

        public static string CleanLocationGroupName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }
    }
}
