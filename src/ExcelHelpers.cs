/*
 * Makes Excel's main window the owner of a WPF window, centring it on screen when Excel is
 * maximized and over Excel otherwise.
 */
using ExcelDna.Integration;
using System.Windows.Interop;
using System.Windows;

namespace ESharper {
	internal class ExcelHelpers {
		public static void SetOwnerToExcel(Window w) {
			var helper = new WindowInteropHelper(w);
			helper.Owner = ExcelDnaUtil.WindowHandle;
			w.WindowStartupLocation = NativeWindowInterop.IsZoomed(helper.Owner) ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
		}
	}
}
