// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>What the running product is.</summary>
    public interface IAppProductService
    {
        StartupType StartupMode { get; }

        bool AllowPortable { get; }

        string ProductCode { get; }

        string LicenseRolesRequired { get; }

        string GetAboutText();
    }

    /// <summary>The facilities the application offers its parts.</summary>
    public interface IAppFacilitiesService
    {
        /// <summary>Settings of the application as a whole.</summary>
        Setting AppSettings { get; }

        /// <summary>The user's settings.</summary>
        Setting UserSettings { get; }

        /// <summary>Writes both settings trees to their file.</summary>
        void SaveSettings();
    }

    /// <summary>Where the application and its user data live.</summary>
    public interface IAppEnvironmentService
    {
        string ExeDirectory { get; }

        string UserDataPath { get; }

        /// <summary>The named folder under UserDataPath, created where missing.</summary>
        string MakeUserSubDirectory(string strName);

        /// <summary>Starts giving unused memory back (the call returns at once).</summary>
        void StartMemoryCleanup();

        /// <summary>Reads again what the environment derives from the product and its settings.</summary>
        void RefreshSettings();
    }

    /// <summary>The product's licences. No licence is ever granted by this replacement: a service answers "none".</summary>
    public interface IAppLicenseService
    {
        /// <summary>The mode the licences allow.</summary>
        ApplicationMode ApplicationMode { get; }

        /// <summary>The licence the product runs under; null when there is none.</summary>
        object PrimaryLicense { get; }

        IAppLicenses Licenses { get; }

        /// <summary>The web address a link code (of the start page) stands for; empty when it has none.</summary>
        string TranslateLinkCode(string strCode);
    }

    /// <summary>The licences held.</summary>
    public interface IAppLicenses
    {
        /// <summary>True when the full licences are held.</summary>
        bool HaveFullLicenses();
    }
}
