/*
 * Lists the assembly files a module compiles against: the framework's basics, the add-in's own
 * extension interfaces, Excel-DNA, and then the module's own references.
 */
using System.Collections.Generic;
using ExcelDna.Integration;
using ESharperExt;

namespace ESharper.Base {
	class ReferenceManager {
		public List<string> GetAllReferences(List<string> referencedAssemblies) {
			var references = new List<string> {
				"System.dll",
				"System.Core.dll",
				"Microsoft.CSharp.dll",
				typeof(ICommand).Assembly.Location,
				typeof(ExcelDnaUtil).Assembly.Location
			};
			references.AddRange(referencedAssemblies);
			return references;
		}
	}
}
