// Replacement of the Fluent ribbon controls (not served): written from the project's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>A ribbon button: a large icon above its header, or a small icon beside it when no large icon is set.</summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(Button));

        /// <summary>
        /// This stub types Icon and LargeIcon as ImageSource, so only images fit, unlike
        /// Fluent.Ribbon, which types them as object and takes any content.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(Button));

        public static readonly DependencyProperty LargeIconProperty = DependencyProperty.Register(nameof(LargeIcon), typeof(ImageSource), typeof(Button));

        static Button()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Button), new FrameworkPropertyMetadata(typeof(Button)));
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ImageSource LargeIcon
        {
            get => (ImageSource)GetValue(LargeIconProperty);
            set => SetValue(LargeIconProperty, value);
        }
    }

    /// <summary>A ribbon button that stays pressed while checked.</summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = Button.HeaderProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty IconProperty = Button.IconProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty LargeIconProperty = Button.LargeIconProperty.AddOwner(typeof(ToggleButton));

        static ToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleButton), new FrameworkPropertyMetadata(typeof(ToggleButton)));
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ImageSource LargeIcon
        {
            get => (ImageSource)GetValue(LargeIconProperty);
            set => SetValue(LargeIconProperty, value);
        }
    }

    /// <summary>A ribbon button that opens its items in a drop-down; a menu item clicked there closes it.</summary>
    public class DropDownButton : HeaderedItemsControl
    {
        public static readonly DependencyProperty IconProperty = Button.IconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty LargeIconProperty = Button.LargeIconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool),
            typeof(DropDownButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public DropDownButton()
        {
            AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new RoutedEventHandler((sender, e) => IsDropDownOpen = false));
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ImageSource LargeIcon
        {
            get => (ImageSource)GetValue(LargeIconProperty);
            set => SetValue(LargeIconProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }
    }

    /// <summary>A drop-down button whose main part runs a command; its arrow opens the drop-down.</summary>
    public class SplitButton : DropDownButton
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(SplitButton));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(SplitButton));

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }

    /// <summary>The ribbon's "File" drop-down.</summary>
    public class ApplicationMenu : DropDownButton
    {
        static ApplicationMenu()
        {
            HeaderProperty.OverrideMetadata(typeof(ApplicationMenu), new FrameworkPropertyMetadata("File"));
        }
    }

    /// <summary>A menu item of a ribbon drop-down or context menu.</summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }
}
