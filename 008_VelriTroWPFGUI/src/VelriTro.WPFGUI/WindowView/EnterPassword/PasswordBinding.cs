/*
 * Adds a Password property to a PasswordBox that can be bound two-way. A new bound value is
 * written into the box, and the box's PasswordChanged event writes the typed text back to the
 * bound value.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.EnterPassword
{
	/// <summary>
	/// Binds a PasswordBox's password both ways (PasswordBox.Password is not a dependency property).
	/// </summary>
	public static class PasswordBinding
	{
		public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
			"Password", typeof(string), typeof(PasswordBinding),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

		public static string GetPassword(DependencyObject d) => (string)d.GetValue(PasswordProperty);

		public static void SetPassword(DependencyObject d, string value) => d.SetValue(PasswordProperty, value);

		private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is PasswordBox box)
			{
				// The handler is unhooked while the box is written, so the write does not echo
				// back. Re-adding it afterwards also attaches it the first time a value arrives,
				// and removing it first stops it from being added twice.
				box.PasswordChanged -= Box_PasswordChanged;
				string strPassword = (string)e.NewValue ?? string.Empty;
				// The guard skips equal text, which would otherwise reset the box's caret.
				if (box.Password != strPassword)
				{
					box.Password = strPassword;
				}
				box.PasswordChanged += Box_PasswordChanged;
			}
		}

		private static void Box_PasswordChanged(object sender, RoutedEventArgs e)
		{
			PasswordBox box = (PasswordBox)sender;
			SetPassword(box, box.Password);
		}
	}
}
