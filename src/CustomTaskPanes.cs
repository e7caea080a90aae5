/*
 * Hosts a WPF user control inside a Windows Forms control so it can be shown in an Excel custom
 * task pane, and tracks the panes that are created. CTPManager.Create builds the pane and wraps it
 * in a CTPHelper together with Excel's main window handle. The manager keeps one global pane, one
 * command pane and one pane per workbook, and the global and command lookups return a pane only
 * while CTPHelper.IsValid still holds.
 */
using System;
using System.Collections.Generic;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using System.Runtime.InteropServices;

namespace ESharper {
	[ComVisible(true)]
	public class CTPControl : System.Windows.Forms.UserControl {
		public CTPControl(System.Windows.Controls.UserControl content) {
			InitializeComponent();

			// The ElementHost bridges WPF into Windows Forms; filling the control lets the WPF
			// content resize with the pane.
			var host = new System.Windows.Forms.Integration.ElementHost { Dock = System.Windows.Forms.DockStyle.Fill };
			host.HostContainer.Children.Add(content);

			Controls.Add(host);
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// CTPControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "CTPControl";
			this.ResumeLayout(false);
		}

		#endregion
	}

	internal class CTPHelper {
		private CustomTaskPane ctp = null;
		private IntPtr hwnd = IntPtr.Zero;

		public CTPHelper(CustomTaskPane ctp, IntPtr hwnd) {
			this.ctp = ctp;
			this.hwnd = hwnd;
		}

		/// <summary>
		/// A pane counts as usable only if its window still exists and reading Visible does not
		/// throw a COMException; the value read is discarded.
		/// </summary>
		public bool IsValid() {
			if (!NativeWindowInterop.IsWindow(hwnd))
				return false;

			try {
				bool visible = ctp.Visible;
			} catch (COMException) {
				return false;
			}

			return true;
		}

		public void Activate() {
			ctp.Visible = true;

			// A minimized window is restored first, because activating it alone would leave it
			// iconic.
			if (NativeWindowInterop.IsIconic(hwnd))
				NativeWindowInterop.ShowWindow(hwnd, NativeWindowInterop.ShowWindowCommands.Restore);
			NativeWindowInterop.SetActiveWindow(hwnd);
		}
	}

	internal class CTPManager {
		CTPHelper ctpHelper = null;
		CTPHelper ctpCommandHelper = null;
		Dictionary<object, CTPHelper> workbooks;

		public CTPManager() {
			workbooks = new Dictionary<object, CTPHelper>();
		}

		/// <summary>
		/// The helper stores the Excel window handle current at creation time, and IsValid and
		/// Activate later act on that handle.
		/// </summary>
		public CTPHelper Create(System.Windows.Controls.UserControl dialog, string title) {
			return new CTPHelper(CustomTaskPaneFactory.CreateCustomTaskPane(new CTPControl(dialog), title), ExcelDnaUtil.WindowHandle);
		}

		public void SetGlobal(CTPHelper ctpHelper) {
			this.ctpHelper = ctpHelper;
		}

		public CTPHelper FindGlobal() {
			// A stale helper yields null here, but the field keeps it until SetGlobal replaces it.
			if (ctpHelper == null || !ctpHelper.IsValid())
				return null;
			return ctpHelper;
		}

		public void AddWorkbook(CTPHelper ctpHelper, object workbook) {
			// Dictionary.Add throws ArgumentException if this workbook object is already
			// registered.
			workbooks.Add(workbook, ctpHelper);
		}

		public CTPHelper FindWorkbook(object workbook) {
			CTPHelper ctpHelper;
			// Unlike the global and command lookups, this one does not check IsValid.
			if (!workbooks.TryGetValue(workbook, out ctpHelper))
				return null;
			return ctpHelper;
		}

		public void SetCommand(CTPHelper ctpCommandHelper) {
			this.ctpCommandHelper = ctpCommandHelper;
		}

		public CTPHelper FindCommand() {
			if (ctpCommandHelper == null || !ctpCommandHelper.IsValid())
				return null;
			return ctpCommandHelper;
		}
	}
}
