/*
 * Typed settings store keyed by path, with defaults, a change count, save and clear.
 */
namespace VelriTro.WPFGUI.WindowView.Options.Interface
	{
	public interface IOptionCache
		{
		int ChangeCount { get; }

		T GetValue<T>(string strPath,T objDefault);
		bool SetValue<T>(string strPath,T tValue);

		T GetValueDirect<T>(string strPath,T objDefault);

		void Save();
		void Clear();
		}
	}
