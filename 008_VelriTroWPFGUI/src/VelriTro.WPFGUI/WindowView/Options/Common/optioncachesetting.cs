/*
 * Backs the option cache with a settings tree, reading and writing values by path on the root
 * Setting.
 */
using WelmeLio.Core.Settings;

namespace VelriTro.WPFGUI.WindowView.Options.Common
{
    public class OptionCacheSetting : OptionCache
    {
        private readonly Setting _settingRoot;
        public OptionCacheSetting(Setting settingRoot)
        {
            _settingRoot = settingRoot;
        }

        protected override T FetchValue<T>(string strPath, T objDefault)
        {
            return _settingRoot.GetValue(strPath, objDefault);
        }

        protected override bool StoreValue<T>(string strPath, T objValue)
        {
            bool bRet = false;
            // The lambda captures bRet, so StoreValue reports true only if SetValue invokes the
            // callback before it returns.
            _settingRoot.SetValue(strPath, objValue, () => { bRet = true; });
            return bRet;
        }
    }
}
