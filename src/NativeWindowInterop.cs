/*
 * The user32 window functions that the task panes and dialogs use on Excel's window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace ESharper {
	static class NativeWindowInterop {
		public enum ShowWindowCommands {
			Restore = 9
		}

		[DllImport("user32.dll")]
		public static extern bool IsWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool IsZoomed(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

		[DllImport("user32.dll")]
		public static extern IntPtr SetActiveWindow(IntPtr hWnd);
	}
}
