/*
 * Shows WPF's wait cursor from construction until Dispose, which puts back the cursor that was
 * there before.
 */
using System;
using System.Windows.Input;

namespace ESharper.Base {
	class WaitCursor : IDisposable {
		readonly Cursor previous;

		public WaitCursor() {
			previous = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;
		}

		public void Dispose() {
			Mouse.OverrideCursor = previous;
		}
	}
}
