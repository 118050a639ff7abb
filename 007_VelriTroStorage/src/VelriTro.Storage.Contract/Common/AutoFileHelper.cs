/*
 * Public cleaners for auto-filer names, forwarding to NameHelper's shared rules: the Edit form
 * keeps a trailing space, the other trims.
 */
namespace VelriTro.Storage.Contract.Common
{
    public static class AutoFileHelper
    {
        public static string CleanAutoFilerNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }

        public static string CleanAutoFilerName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }
    }
}
