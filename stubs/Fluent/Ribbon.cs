// Replacement of the Fluent ribbon controls (not served): written from the project's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>The window that hosts a ribbon.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>A tab strip of ribbon tabs, with the application menu at its left.</summary>
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(nameof(Menu), typeof(UIElement), typeof(Ribbon),
            new PropertyMetadata(null, OnMenuChanged));

        static Ribbon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(typeof(Ribbon)));
        }

        public event SelectionChangedEventHandler SelectedTabChanged;

        public UIElement Menu
        {
            get => (UIElement)GetValue(MenuProperty);
            set => SetValue(MenuProperty, value);
        }

        public int SelectedTabIndex
        {
            get => SelectedIndex;
            set => SelectedIndex = value;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedTabChanged?.Invoke(this, e);
        }

        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = (Ribbon)d;
            ribbon.RemoveLogicalChild(e.OldValue);
            ribbon.AddLogicalChild(e.NewValue);
        }
    }

    /// <summary>A ribbon tab: its groups side by side.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel _panelGroups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = _panelGroups;
        }

        public UIElementCollection Groups => _panelGroups.Children;
    }

    /// <summary>A titled group of ribbon buttons: large ones side by side, small ones three to a column.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
        static RibbonGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGroupBox), new FrameworkPropertyMetadata(typeof(RibbonGroupBox)));
        }
    }
}
