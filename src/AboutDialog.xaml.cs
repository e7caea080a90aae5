/*
 * Shows the version, the registration status and the logo, and can hide the register link. The
 * register link raises StartRegistration with this window as owner, and a handler that returns
 * true closes the dialog with a true result. Exceptions from the links are passed to
 * ExceptionHandler.
 */
using System;
using ESharper.Base;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ESharper {
	public partial class AboutDialog : Window {
		public delegate bool StartRegistrationEventHandler(Window owner);

		public event StartRegistrationEventHandler StartRegistration;

		public AboutDialog(string registrationStatus, bool enableRegistration) {
			InitializeComponent();

			versionLabel.Content = "ESharper v1.8.0.";
			registeredLabel.Content = registrationStatus;
			if (!enableRegistration)
				registrationLink.Visibility = Visibility.Collapsed;


			logo.Source = MiscHelpers.ResourceImage("logo32.png");
		}

		private void OnRegistration(object sender, RoutedEventArgs args) {
			try {
				// With no subscriber the click does nothing and the dialog stays open.
				if (StartRegistration != null && StartRegistration(this))
					DialogResult = true;
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		private void OnSiteLink(object sender, RoutedEventArgs args) {
			try {
				MiscHelpers.StartShellCommand("https://fenrerix.example/esharper/");
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}
	}
}
