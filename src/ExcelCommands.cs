/*
 * Makes late-bound calls on the Excel Application object to run a macro by name or recalculate the
 * active sheet, and does nothing when either is absent.
 */
using System.Windows.Interop;
using ExcelDna.Integration;
using Microsoft.CSharp;

namespace ESharper {
	public class ExcelCommands {
		public static void Run(string command) {
			dynamic app = ExcelDnaUtil.Application;
			if (app != null)
				app.Run(command);
		}

		public static void Recalculate() {
			dynamic app = ExcelDnaUtil.Application;
			if (app != null) {
				var sheet = app.ActiveSheet;
				if (sheet != null)
					sheet.Calculate();
			}
		}
	}
}
