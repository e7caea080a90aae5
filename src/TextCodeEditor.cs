/*
 * Wraps a plain WPF TextBox as an ICodeEditor. It shows the text given to the constructor and
 * returns the current text, and it hands back the TextBox itself as the UI control. Modification
 * tracking, navigation and snippet references are accepted but do nothing.
 */
using ESharper.Base;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace ESharper
{
    class TextCodeEditor : ICodeEditor
    {
        private TextBox textBox;

        public TextCodeEditor(string s)
        {
            textBox = new TextBox();
            // AcceptsReturn and AcceptsTab keep Enter and Tab inside the box, so they do not
            // trigger a default button or move focus.
            textBox.AcceptsReturn = true;
            textBox.AcceptsTab = true;
            textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            textBox.FontFamily = new FontFamily("Consolas");
            // Scales the default font size by 1.2; for example, a size of 12 becomes 14.4.
            textBox.FontSize *= 1.2;
            textBox.Text = s;
        }

        public string GetText()
        {
            return textBox.Text;
        }

        public object GetUIControl()
        {
            return textBox;
        }

        /// <summary>
        /// Empty because this editor keeps no modified flag; NavigateTo and UpdateSnippetReferences
        /// below are also empty.
        /// </summary>
        public void ClearModified()
        {
        }

        public void NavigateTo(int line, int column)
        {
        }

        public void UpdateSnippetReferences(List<string> snippetReferences)
        {
        }
    }
}
