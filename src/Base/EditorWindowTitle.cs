/*
 * The titles of the editor task panes.
 */
namespace ESharper.Base {
	public static class EditorWindowTitle {
		public const string GlobalFunctions = "E# Functions";
		public const string WorkbookFunctions = "E# Workbook Functions";
		public const string Command = "E# Command";
	}
}
