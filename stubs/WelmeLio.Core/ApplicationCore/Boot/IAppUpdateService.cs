// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.Boot
{
    /// <summary>Finds, offers and installs new versions of the product (an optional service).</summary>
    public interface IAppUpdateService
    {
        /// <summary>Install the update found when the application closes.</summary>
        bool InstallOnClose { get; set; }

        /// <summary>True when a new version has been found.</summary>
        bool HaveUpdate();

        /// <summary>True when the update should be offered now (it has not been put off).</summary>
        bool ShouldShowUpdate();

        /// <summary>Puts off offering the update.</summary>
        void PauseUpdate();

        /// <summary>Offers the update now.</summary>
        void ShowUpdate();
    }
}
