/*
 * The editor pane: a row of buttons above the code editor. Each button first puts the editor's text
 * into the module. Save raises Save and clears the editor's modified mark; Compile raises Compile
 * and shows the compilation errors, moving the editor to the first one; the action button raises
 * Action, to build and register functions or build and run a command; References... edits the
 * module's referenced assemblies. Other exceptions are passed to ExceptionHandler.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace ESharper.Base {
	public partial class EditModuleControl : UserControl {
		public enum ActionType {
			BuildAndRegister,
			BuildAndRun
		}

		public delegate void ModuleEventHandler(Module module);

		public event ModuleEventHandler Save;
		public event ModuleEventHandler Compile;
		public event ModuleEventHandler Action;

		readonly ICodeEditor editor;
		readonly Module module;
		readonly IDialogOwner dialogOwner;

		public EditModuleControl(ICodeEditor editor, Module module, ActionType actionType, IDialogOwner dialogOwner) {
			InitializeComponent();

			this.editor = editor;
			this.module = module;
			this.dialogOwner = dialogOwner;
			actionButton.Content = actionType == ActionType.BuildAndRun ? "Build and Run" : "Build and Register";
			editorHost.Content = editor.GetUIControl();
			editor.UpdateSnippetReferences(module.referencedAssemblies);
		}

		private void OnSave(object sender, RoutedEventArgs args) {
			try {
				Raise(Save);
				editor.ClearModified();
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		private void OnCompile(object sender, RoutedEventArgs args) {
			try {
				Raise(Compile);
				MessageBox.Show("Compiled with no errors.", "E#", MessageBoxButton.OK, MessageBoxImage.Information);
			} catch (CompilationException e) {
				MessageBox.Show(e.errors.AsString(), "E# compilation errors", MessageBoxButton.OK, MessageBoxImage.Error);
				foreach (CompilerError error in e.errors) {
					if (!error.IsWarning) {
						editor.NavigateTo(error.Line, error.Column);
						break;
					}
				}
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		private void OnAction(object sender, RoutedEventArgs args) {
			try {
				Raise(Action);
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		private void OnReferences(object sender, RoutedEventArgs args) {
			try {
				var dialog = new ReferencesDialog(module.referencedAssemblies);
				dialogOwner.SetOwner(dialog);
				if (dialog.ShowDialog().GetValueOrDefault()) {
					module.referencedAssemblies = dialog.GetReferences();
					editor.UpdateSnippetReferences(module.referencedAssemblies);
				}
			} catch (Exception e) {
				ExceptionHandler.UnhandledException(e);
			}
		}

		private void Raise(ModuleEventHandler handler) {
			module.code = editor.GetText();
			if (handler != null)
				handler(module);
		}
	}
}
