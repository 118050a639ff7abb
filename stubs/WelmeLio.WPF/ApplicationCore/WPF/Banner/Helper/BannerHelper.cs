// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Banner.Helper
{
    /// <summary>A message banner along the top of a window's content, drawn in its adorner layer.</summary>
    public static class BannerHelper
    {
        /// <summary>Shows the message in the window's banner, or removes the banner when the message is empty.</summary>
        public static void UpdateBannerMessage(IBannerWindow window, string message)
        {
            UIElement content = (window as Window)?.Content as UIElement;
            AdornerLayer layer = content == null ? null : AdornerLayer.GetAdornerLayer(content);
            if (layer == null)
            {
                return;
            }

            BannerAdorner banner = layer.GetAdorners(content)?.OfType<BannerAdorner>().FirstOrDefault();
            if (string.IsNullOrEmpty(message))
            {
                if (banner != null)
                {
                    layer.Remove(banner);
                }
                return;
            }

            if (banner == null)
            {
                banner = new BannerAdorner(content);
                layer.Add(banner);
            }
            banner.Message = message;
        }

        private sealed class BannerAdorner : Adorner
        {
            private readonly Border _border;
            private readonly TextBlock _text;

            public BannerAdorner(UIElement adorned) : base(adorned)
            {
                _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = Brushes.Black };
                _border = new Border
                {
                    Child = _text,
                    Background = new SolidColorBrush(Color.FromRgb(0xFF, 0xF4, 0xCE)),
                    BorderBrush = new SolidColorBrush(Color.FromRgb(0xE0, 0xC0, 0x60)),
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    Padding = new Thickness(8, 4, 8, 4),
                    VerticalAlignment = VerticalAlignment.Top,
                };
                AddVisualChild(_border);
            }

            public string Message
            {
                get { return _text.Text; }
                set { _text.Text = value; }
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index)
            {
                return _border;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                _border.Measure(new Size(AdornedElement.RenderSize.Width, double.PositiveInfinity));
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _border.Arrange(new Rect(0, 0, finalSize.Width, _border.DesiredSize.Height));
                return finalSize;
            }
        }
    }
}
