// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.ApplicationCore.Boot.Services;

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
    }

    /// <summary>Where the application and its user data live.</summary>
    public interface IAppEnvironmentService
    {
        string ExeDirectory { get; }

        string UserDataPath { get; }
    }
}
