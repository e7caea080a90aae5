/*
 * A code editor that the editor pane hosts: its text, its WPF control, its modified mark, moving to
 * a line and column, and the assemblies the code references.
 */
using System.Collections.Generic;

namespace ESharper.Base {
	public interface ICodeEditor {
		string GetText();
		object GetUIControl();
		void ClearModified();
		void NavigateTo(int line, int column);
		void UpdateSnippetReferences(List<string> snippetReferences);
	}
}
