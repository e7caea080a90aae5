/*
 * Runs an action as an Excel macro command: Invoke stores it in a static field and has Excel run
 * the registered command, which calls the action and then clears it.
 */
using System;
using System.Windows;
using ESharper.Base;
using ExcelDna.Integration;

namespace ESharper {
	public class ExcelCommandInvoke {
		static Action action;

		[ExcelCommand]
		public static void FenreRixESharperInvoke() {
			try {
				if (action != null) {
					action();
					action = null;
				}
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		public static void Invoke(Action newAction) {
			action = newAction;
			ExcelCommands.Run("FenreRixESharperInvoke");
		}
	}
}
