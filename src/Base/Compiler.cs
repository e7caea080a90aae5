/*
 * Compiles a module's C# code into an in-memory assembly. Errors are thrown as a
 * CompilationException that carries them; warnings alone do not fail the build.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;

namespace ESharper.Base {
	public interface ICompilerResults {
		Assembly GetAssembly();
	}

	public class CompilationException : Exception {
		public CompilerErrorCollection errors;

		public CompilationException(CompilerErrorCollection errors) : base(errors.AsString()) {
			this.errors = errors;
		}
	}

	public static class CompilerErrorsExtensions {
		/// One line per entry: its line, column, number and text.
		public static string AsString(this CompilerErrorCollection errors) {
			var text = new StringBuilder();
			foreach (CompilerError error in errors)
				text.AppendLine(string.Format("({0},{1}): {2} {3}: {4}", error.Line, error.Column,
					error.IsWarning ? "warning" : "error", error.ErrorNumber, error.ErrorText));
			return text.ToString();
		}
	}

	class Compiler {
		class Results : ICompilerResults {
			readonly Assembly assembly;

			public Results(Assembly assembly) {
				this.assembly = assembly;
			}

			public Assembly GetAssembly() {
				return assembly;
			}
		}

		public static ICompilerResults CompileInMemory(Module module, List<string> references) {
			var parameters = new CompilerParameters(references.ToArray()) { GenerateInMemory = true };
			using (var provider = new CSharpCodeProvider()) {
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, module.code);
				if (results.Errors.HasErrors)
					throw new CompilationException(results.Errors);
				return new Results(results.CompiledAssembly);
			}
		}
	}
}
