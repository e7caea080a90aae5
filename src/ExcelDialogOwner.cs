/*
 * Implements IDialogOwner by making Excel's main window the owner of each dialog.
 */
using System.Windows;
using ESharper.Base;

namespace ESharper {
	internal class ExcelDialogOwner : IDialogOwner {
		public void SetOwner(Window dialog) {
			ExcelHelpers.SetOwnerToExcel(dialog);
		}
	}
}
