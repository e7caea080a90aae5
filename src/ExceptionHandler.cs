/*
 * Shows an exception that no caller could handle, with its stack trace, in an error message box.
 */
using System;
using System.Windows;

namespace ESharper {
	static class ExceptionHandler {
		public static void UnhandledException(Exception e) {
			MessageBox.Show(e.ToString(), "[E#] Unhandled exception", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}
