// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime;
using System.Text.Json;
using System.Threading;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    public enum StartupType
    {
        Console,
        Desktop
    }

    /// <summary>Base of a product's description; each product overrides what it is.</summary>
    public abstract class AppProductService : IAppProductService
    {
        public abstract StartupType StartupMode { get; }

        public abstract bool AllowPortable { get; }

        public abstract string ProductCode { get; }

        public abstract string LicenseRolesRequired { get; }

        public abstract string GetAboutText();
    }

    /// <summary>
    /// The application and user settings, kept in "Settings.json" in the user data folder: read on first use, written
    /// by SaveSettings. Values are stored as invariant text, which Setting.GetValue converts back.
    /// </summary>
    public class AppFacilitiesService : IAppFacilitiesService
    {
        private const string SettingsFile = "Settings.json";
        private const string AppSection = "Application";
        private const string UserSection = "User";

        private readonly object _lock = new object();
        private Setting _appSettings;
        private Setting _userSettings;

        public Setting AppSettings
        {
            get
            {
                Load();
                return _appSettings;
            }
        }

        public Setting UserSettings
        {
            get
            {
                Load();
                return _userSettings;
            }
        }

        public void SaveSettings()
        {
            lock (_lock)
            {
                Load();
                Dictionary<string, Dictionary<string, string>> file = new Dictionary<string, Dictionary<string, string>>
                {
                    [AppSection] = Flatten(_appSettings),
                    [UserSection] = Flatten(_userSettings)
                };

                string strPath = SettingsPath();
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                string strTemp = strPath + ".tmp";
                File.WriteAllText(strTemp, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(strTemp, strPath, true);
            }
        }

        private static string SettingsPath()
        {
            return Path.Combine(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath, SettingsFile);
        }

        private void Load()
        {
            lock (_lock)
            {
                if (_userSettings != null)
                {
                    return;
                }

                Dictionary<string, Dictionary<string, string>> file = null;
                string strPath = SettingsPath();
                if (File.Exists(strPath))
                {
                    try
                    {
                        file = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(strPath));
                    }
                    catch (JsonException ex)
                    {
                        AppLog.Output.WriteError("Settings file '" + strPath + "' unreadable, starting afresh.", ex);
                    }
                }

                _appSettings = Unflatten(file, AppSection);
                _userSettings = Unflatten(file, UserSection);
            }
        }

        private static Dictionary<string, string> Flatten(Setting root)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            Stack<(string, Setting)> pending = new Stack<(string, Setting)>();
            pending.Push((string.Empty, root));
            while (pending.Count > 0)
            {
                (string strPath, Setting node) = pending.Pop();
                if (node.Value != null && strPath.Length > 0)
                {
                    values[strPath] = TypeDescriptor.GetConverter(node.Value.GetType()).ConvertToInvariantString(node.Value);
                }

                foreach (KeyValuePair<string, Setting> child in node.Children)
                {
                    pending.Push((strPath.Length == 0 ? child.Key : strPath + "/" + child.Key, child.Value));
                }
            }

            return values;
        }

        private static Setting Unflatten(Dictionary<string, Dictionary<string, string>> file, string strSection)
        {
            Setting root = new Setting();
            if (file != null && file.TryGetValue(strSection, out Dictionary<string, string> values) && values != null)
            {
                foreach (KeyValuePair<string, string> value in values)
                {
                    root.AddPath(value.Key).Value = value.Value;
                }
            }

            return root;
        }
    }

    /// <summary>The environment of a program run on this machine: user data in the local application data folder, under the product code.</summary>
    public class AppEnvironmentLocalService : IAppEnvironmentService
    {
        private string _strUserDataPath;

        public string ExeDirectory => AppContext.BaseDirectory;

        /// <summary>Found on first use (the product's code names the folder) and kept until RefreshSettings.</summary>
        public string UserDataPath => _strUserDataPath ??= Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            ZoneApplication.Current.Services.Locate<IAppProductService>().ProductCode);

        public string MakeUserSubDirectory(string strName)
        {
            return Directory.CreateDirectory(Path.Combine(UserDataPath, strName)).FullName;
        }

        /// <summary>Collects unused memory and compacts the large object heap once, on a pool thread.</summary>
        public void StartMemoryCleanup()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            });
        }

        public void RefreshSettings()
        {
            _strUserDataPath = null;
        }
    }
}
