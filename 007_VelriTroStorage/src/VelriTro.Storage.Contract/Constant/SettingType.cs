/*
 * Setting category keys held as readonly static strings rather than const.
 */
namespace VelriTro.Storage.Contract.Constant
{
    public class SettingType
    {
        public SettingType() { }

        public static readonly string General = "GENERAL";

        public static readonly string AutoFile = "AUTOFILE";
    }
}
