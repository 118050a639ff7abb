// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows.Input;

namespace WelmeLio.ApplicationCore.WPF.Commands
{
    /// <summary>The commands every application of the framework offers.</summary>
    public static class CoreCommands
    {
        public static readonly RoutedUICommand About = new RoutedUICommand("About", nameof(About), typeof(CoreCommands));

        public static readonly RoutedUICommand CheckLicense = new RoutedUICommand("Check License", nameof(CheckLicense), typeof(CoreCommands));

        public static readonly RoutedUICommand CheckNetwork = new RoutedUICommand("Check Network", nameof(CheckNetwork), typeof(CoreCommands));

        public static readonly RoutedUICommand CheckVersion = new RoutedUICommand("Check for Updates", nameof(CheckVersion), typeof(CoreCommands));

        public static readonly RoutedUICommand Exit = new RoutedUICommand("Exit", nameof(Exit), typeof(CoreCommands));

        public static readonly RoutedUICommand ManageLicenses = new RoutedUICommand("Manage Licenses", nameof(ManageLicenses), typeof(CoreCommands));

        public static readonly RoutedUICommand Options = new RoutedUICommand("Options", nameof(Options), typeof(CoreCommands));

        public static readonly RoutedUICommand SelectAll = new RoutedUICommand("Select All", nameof(SelectAll), typeof(CoreCommands));

        public static readonly RoutedUICommand SelectNone = new RoutedUICommand("Select None", nameof(SelectNone), typeof(CoreCommands));
    }
}
