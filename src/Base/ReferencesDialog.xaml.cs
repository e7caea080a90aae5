/*
 * Edits a module's referenced assembly files, one a line. OK gives the non-empty trimmed lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ESharper.Base {
	public partial class ReferencesDialog : Window {
		public ReferencesDialog(List<string> references) {
			InitializeComponent();

			textBoxReferences.Text = string.Join(Environment.NewLine, references);
		}

		public List<string> GetReferences() {
			return textBoxReferences.Text.Split(new[] { '\r', '\n' })
				.Select(line => line.Trim())
				.Where(line => line.Length > 0)
				.ToList();
		}

		private void buttonOK_Click(object sender, RoutedEventArgs args) {
			DialogResult = true;
		}
	}
}
