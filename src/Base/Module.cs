/*
 * A module of user code and the assembly files it compiles against. Plain public fields and a
 * default constructor let both XmlSerializer (the settings files and the workbook's XML part) and
 * WCF (the remote editor) carry it.
 */
using System.Collections.Generic;

namespace ESharper.Base {
	public class Module {
		public string code;
		public List<string> referencedAssemblies = new List<string>();
	}

	/// A workbook's module, with the id WorkbookIDMapper gave the workbook.
	public class WorkbookIDModule {
		public int? workbook;
		public Module module;
	}
}
