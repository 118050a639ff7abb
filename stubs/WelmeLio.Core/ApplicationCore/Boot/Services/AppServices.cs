// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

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

    public class AppFacilitiesService : IAppFacilitiesService
    {
    }

    /// <summary>The environment of a program run on this machine: user data in the local application data folder, under the product code.</summary>
    public class AppEnvironmentLocalService : IAppEnvironmentService
    {
        public string ExeDirectory => AppContext.BaseDirectory;

        public string UserDataPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            ZoneApplication.Current.Services.Locate<IAppProductService>().ProductCode);
    }
}
