using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace VelriTro.Engine.Browser
{
    /// <summary>
    /// Provides main interface for browsing the internet.
    /// </summary>
    public static class BrowserHelper
    {
        /// <summary>
        /// Finds the Named default browser from a list. 
        /// </summary>
        /// <param name="browsers">List of browsers.</param>
        /// <param name="namedDefault">The default.</param>
        /// <returns></returns>
        public static BrowserEntry FindNamedBrowser(List<BrowserEntry> browsers, string namedDefault)
        {
            // Fallback order: an identity containing the name (case-insensitive), then a path
            // starting with the default browser's path, then the first entry. Returns null only
            // for an empty list. An empty default path matches every entry, so the first one is
            // chosen.
            BrowserEntry browser = null;

            if (!string.IsNullOrEmpty(namedDefault))
                browser = browsers.Where(br=> !string.IsNullOrEmpty(br.Identity)).FirstOrDefault(br => br.Identity.IndexOf(namedDefault, 0, StringComparison.OrdinalIgnoreCase) != -1);


            if (browser == null)
            {
                var standardBrowser = GetStandardBrowserPath();
                browser = browsers.FirstOrDefault(br => br.Path.StartsWith(standardBrowser, StringComparison.OrdinalIgnoreCase));
            }

            if (browser == null)
                browser = browsers.FirstOrDefault();

            return browser;
        }

        /// Retrieve the Browser entries from the registry.
        /// <summary>
        /// Gets the list of browsers suited for getting on the internet.
        /// </summary>
        /// <returns></returns>
		public static List<BrowserEntry> GetBrowsers()
        {
            // Reads the 32-bit and native views, machine-wide and then per-user. Contains relies
            // on BrowserEntry equality to drop duplicates. The final sort decides the order, not
            // insertion.
            List<BrowserEntry> results = new List<BrowserEntry>();
            foreach (var bro in GetBrowsersFromStartMenu(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet"))
            {
                if (!results.Contains(bro))
                    results.Add(bro);
            }

            foreach (var bro in GetBrowsersFromStartMenu(Registry.LocalMachine, @"SOFTWARE\Clients\StartMenuInternet"))
            {
                if (!results.Contains(bro))
                    results.Add(bro);
            }

            foreach (var bro in GetBrowsersFromStartMenu(Registry.CurrentUser, @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet"))
            {
                if (!results.Contains(bro))
                    results.Add(bro);
            }

            foreach (var bro in GetBrowsersFromStartMenu(Registry.CurrentUser, @"SOFTWARE\Clients\StartMenuInternet"))
            {
                if (!results.Contains(bro))
                    results.Add(bro);
            }

            results.Sort(new BrowserEntrySortComparer());
            return results;
        }

        /// Sadly this section makes use of the registry, which is typically improper for application use, we will wait to see if Microsoft much up the below info also.
        /// <summary>
        /// Gets browser path, according to standard location.
        /// </summary>
        /// <returns></returns>
        public static string GetStandardBrowserPath()
        {
            // Never returns null. Any exception is swallowed, and the method returns whatever path
            // was found so far or an empty string.
            string strStandardBrowser = string.Empty;

            try
            {
                var progId = GetDefaultBrowserProgId();
                if (!string.IsNullOrEmpty(progId))
                {
                    using (var userChoiceKey = Registry.ClassesRoot.OpenSubKey(@"" + progId + @"\shell\open\command", false))
                    {
                        strStandardBrowser = CleanBrowserPath(GetKeyValue(userChoiceKey));
                    }
                }

                if (!string.IsNullOrEmpty(strStandardBrowser))
                    return strStandardBrowser; // Choice is valid.

                using (var userChoiceKey = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false))
                {
                    strStandardBrowser = CleanBrowserPath(GetKeyValue(userChoiceKey));
                }

                if (!string.IsNullOrEmpty(strStandardBrowser))
                    return strStandardBrowser; // Choice is valid.

                using (var clientsKey = Registry.CurrentUser.OpenSubKey(@"Software\Clients\StartMenuInternet", false))
                {
                    var browserNames = clientsKey?.GetSubKeyNames();
                    if (browserNames?.Length > 0)
                    {
                        // Takes the first subkey in registry order, which is not necessarily the
                        // user's choice.
                        using (var subKey = clientsKey.OpenSubKey(browserNames[0]))
                        using (var openCmdKey = subKey?.OpenSubKey(@"shell\open\command", false))
                        {
                            strStandardBrowser = CleanBrowserPath(GetKeyValue(openCmdKey));
                        }
                    }
                    if (!string.IsNullOrEmpty(strStandardBrowser))
                        return strStandardBrowser; // Choice is valid.
                }
            }
            catch
            {
            }
            return strStandardBrowser;
        }

        /// Returns the command line used to open a web page.
        /// <summary>
        /// Gets the command line new window.
        /// </summary>
        /// <param name="browserEntry">The browser entry.</param>
        /// <returns></returns>
		public static string GetCommandLine_NewWindow(BrowserEntry browserEntry)
        {
            // Names are compared with non-word characters stripped and in upper case, e.g. "Google
            // Chrome" becomes "GOOGLECHROME". An unmatched or empty name gets the double-dash
            // form.
            string sourceID = GetCleanBrowserName(browserEntry.Name);
            string result;
            switch (sourceID)
            {
                case "BRAVE":
                    result = "--new-window";
                    break;
                case "GOOGLECHROME":
                    result = "--new-window";
                    break;
                case "MICROSOFTEDGE":
                    result = "--new-window";
                    break;
                case "MOZILLAFIREFOX":
                    // Firefox takes single-dash switches.
                    result = "-new-window";
                    break;
                case "VIVALDI":
                    result = "--new-window";
                    break;
                default:
                    result = "--new-window";
                    break;
            }
            return result;
        }

        /// Returns the command line used to open a web page in private (often called incognito).
        /// <summary>
        /// Gets the command line private.
        /// </summary>
        /// <param name="browserEntry">The browser entry.</param>
        /// <returns></returns>
        public static string GetCommandLine_Private(BrowserEntry browserEntry)
        {
            string sourceID = GetCleanBrowserName(browserEntry.Name);
            string result;
            switch (sourceID)
            {
                case "BRAVE":
                    result = "--incognito";
                    break;
                case "GOOGLECHROME":
                    result = "--incognito";
                    break;
                case "MICROSOFTEDGE":
                    // Edge's private switch differs from the incognito switch used by the others.
                    result = "-inPrivate";
                    break;
                case "MOZILLAFIREFOX":
                    result = "-private-window";
                    break;
                case "VIVALDI":
                    result = "--incognito";
                    break;
                default:
                    result = "--incognito";
                    break;
            }
            return result;
        }







        #region Standard Browser Navigation Help(s)?
        // Get's the Browsers from "StartMenuInternet" string location, open in Attached registry location.
        private static IEnumerable<BrowserEntry> GetBrowsersFromStartMenu(RegistryKey registryKeyRoot, string startMenuPath)
        {
            // Entries are yielded lazily, so the registry key stays open until enumeration ends or
            // the enumerator is disposed.
            using (var browserKeys = registryKeyRoot.OpenSubKey(startMenuPath))
            {
                var browserNames = browserKeys?.GetSubKeyNames();
                // A missing registry path yields no entries.
                if (browserNames == null)
                    yield break; // Error.

                for (int i = 0; i < browserNames.Length; ++i)
                {
                    BrowserEntry result = new BrowserEntry() { Identity = browserNames[i] };

                    using (var browserKey = browserKeys.OpenSubKey(browserNames[i]))
                    {
                        result.Name = GetKeyValue(browserKey);
                        using (var shellCommand = browserKey?.OpenSubKey(@"shell\open\command"))
                        {
                            result.Path = StripQuotes(GetKeyValue(shellCommand));
                        }

                        using (var iconKey = browserKey?.OpenSubKey(@"DefaultIcon"))
                        {
                            result.IconPath = StripQuotes(GetKeyValue(iconKey));
                        }
                    }

                    // Only entries whose executable exists are returned. A failed or empty version
                    // lookup becomes "unknown".
                    if (!string.IsNullOrEmpty(result.Path) && File.Exists(result.Path))
                    {
                        try
                        {
                            var fileVersionInfo = FileVersionInfo.GetVersionInfo(result.Path);
                            result.Version = fileVersionInfo.FileVersion;
                        }
                        catch
                        {
                        }
                        if (string.IsNullOrEmpty(result.Version))
                            result.Version = "unknown";
                        yield return result;
                    }
                }
            }
        }


        /// <summary>
        /// Tries the http UserChoice first, then the .htm file association. Returns an empty string
        /// when neither is set, because GetKeyValue never returns null.
        /// </summary>
        private static string GetDefaultBrowserProgId()
        {
            // this registry value only exists if a browser has been selected
            string progId;
            using (var userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", false))
            {
                // should contain a key (http) with a ProgId value of a registered browser name
                // eg. IE.HTTP
                progId = GetKeyValue(userChoiceKey, "ProgId");
            }

            // if successful, return progId as-is
            if (!string.IsNullOrEmpty(progId))
            {
                return progId;
            }

            using (var userChoice2Key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.htm\UserChoice", false))
            {
                // should contain a key (http) with a ProgId value of a registered browser name
                // eg. IE.HTTP
                progId = GetKeyValue(userChoice2Key, "ProgId");
            }

            if (!string.IsNullOrEmpty(progId))
            {
                return progId;
            }

            return progId;
        }

        /// <summary>
        /// Lowercases the path and removes every quote, then cuts anything after the last ".exe".
        /// For example, "c:\app\b.exe" -nohome becomes c:\app\b.exe.
        /// </summary>
        private static string CleanBrowserPath(string browserPath)
        {
            if (string.IsNullOrEmpty(browserPath))
                return string.Empty;

            // convert to lowercase and remove any quotes
            browserPath = browserPath.ToLower().Replace("\"", string.Empty);

            if (!string.IsNullOrEmpty(browserPath) && !browserPath.EndsWith("exe"))
            {
                // example of browserPath at this point: "c:\program files\internet explorer\iexplore.exe" -nohome
                // to just get the exe, first remove any trailing parameters (look for .exe)
                // .exe is 4 chars long, so add 4 to it's index then substring
                browserPath = browserPath.Substring(0, browserPath.LastIndexOf(".exe") + 4);
            }

            return browserPath;
        }
        

        /// <summary>
        /// A null name reads the key's default value. A missing key or a non-string value gives an
        /// empty string.
        /// </summary>
        private static string GetKeyValue(RegistryKey browserKey, string name = null)
        {
            if (browserKey?.GetValue(name) is string value)
                return value;
            return string.Empty;
        }

        /// <summary>
        /// Strips the first and last instance of a quote
        /// </summary>
        /// <param name="s">URL</param>
        /// <returns></returns>
        private static string StripQuotes(this string s)
        {
            // Only a matching surrounding pair is removed. Quotes inside the string stay.
            if (s.EndsWith("\"") && s.StartsWith("\""))
                return s.Substring(1, s.Length - 2);

            return s;
        }
        #endregion
        #region Command Line Constructor Help(s)

        private static string GetCleanBrowserName(string sourceID)
        {
            if (string.IsNullOrEmpty(sourceID))
                return string.Empty;

            // Strips out all symbols other than letters, then upper cases the value for quick processing.
            return Regex.Replace(sourceID, @"\W+", string.Empty).ToUpper();
        }

        #endregion


    }
}
