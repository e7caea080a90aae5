/*
 * Makes a window the owner of a dialog before it is shown.
 */
using System.Windows;

namespace ESharper.Base {
	public interface IDialogOwner {
		void SetOwner(Window dialog);
	}
}
