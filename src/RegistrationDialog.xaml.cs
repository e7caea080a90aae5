/*
 * Collects a name and a licence key, trims both, requires a name and lets
 * LicenseRegistration.Verify decide on the key. Verify signals rejection by throwing, and its
 * message is shown. Only a passing entry sets DialogResult to true.
 */
using System;
using ESharper.Base;
using System.Windows;
using System.Windows.Controls;

namespace ESharper {
	public partial class RegistrationDialog : Window {
		RegistrationInformation info;

		public RegistrationDialog() {
			InitializeComponent();

			orderLink.Click += OnOrder;
		}

		public RegistrationInformation GetRegistrationInformation() {
			return info;
		}

		private void buttonRegister_Click(object sender, RoutedEventArgs a) {
			try {
				// The info is stored before the checks, so GetRegistrationInformation returns null
				// until Register is clicked and otherwise the last values entered.
				info = new RegistrationInformation(textBoxName.Text.Trim(), textBoxKey.Text.Trim());

				if (info.name.Length == 0) {
					MessageBox.Show("Please enter the name.", "Registration", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}

				try {
					LicenseRegistration.Verify(info.key);
				} catch (Exception e) {
					MessageBox.Show(e.Message, "Registration", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				DialogResult = true;
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		private void OnOrder(object sender, RoutedEventArgs args) {
			try {
				MiscHelpers.StartShellCommand("https://fenrerix.example/esharper/index.html#order");
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}
	}
}
