/*
 * Registers compiled methods as Excel worksheet functions through Excel-DNA. Excel-DNA keeps one
 * function table for the Excel session, so a workbook's functions are registered the same way.
 */
using System.Collections.Generic;
using System.Reflection;
using ExcelDna.Integration;

namespace ESharper.Base {
	class FunctionRegistration {
		public void RegisterMethods(List<MethodInfo> methods) {
			ExcelIntegration.RegisterMethods(methods);
		}

		public void RegisterWorkbookMethods(object workbook, List<MethodInfo> methods) {
			ExcelIntegration.RegisterMethods(methods);
		}
	}
}
