// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
// A stand-in for the maker's licence service that always refuses: it never grants a licence.
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>No licence held: the unlicensed mode (neither DEMO nor FREE), no primary licence, no link code leads anywhere.</summary>
    public class AppLicenseService : IAppLicenseService, IAppLicenses
    {
        public ApplicationMode ApplicationMode => ApplicationMode.None;

        public object PrimaryLicense => null;

        public IAppLicenses Licenses => this;

        public bool HaveFullLicenses()
        {
            return false;
        }

        public string TranslateLinkCode(string strCode)
        {
            return string.Empty;
        }
    }
}
