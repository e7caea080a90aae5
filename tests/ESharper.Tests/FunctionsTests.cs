using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ESharper.Base;
using ESharperExt;
using ExcelDna.Integration;
using Module = ESharper.Base.Module;
using Microsoft.CSharp;
using Xunit;

namespace ESharper.Tests
{
    public class FunctionsTests
    {
        readonly dynamic excel = ExcelDnaUtil.Application;

        /// <summary>
        /// Compiles against the framework basics, the ICommand and Excel-DNA assemblies and the
        /// module's own files, as the add-in does; any error throws CompilationException.
        /// </summary>
        static ICompilerResults Compile(Module module)
        {
            return Compiler.CompileInMemory(module, new ReferenceManager().GetAllReferences(module.referencedAssemblies));
        }

        /// <summary>
        /// Only public static methods of the compiled assembly are taken, the ones Excel can call
        /// as worksheet functions.
        /// </summary>
        internal static List<MethodInfo> MethodsOf(Module module)
        {
            return AssemblyParser.GetMethods(Compile(module).GetAssembly(), BindingFlags.Public | BindingFlags.Static);
        }

        [Fact]
        public void DefaultModuleIsRegisteredAndAChangedModuleReplacesIt()
        {
            var registration = new FunctionRegistration();
            registration.RegisterMethods(MethodsOf(new Module { code = Resources.default_module }));
            Assert.Equal(5.0, (double)excel.Run("AddNumbers", 2.0, 3.0));

            registration.RegisterMethods(MethodsOf(new Module { code =
                "public static class F { public static double AddNumbers(double a, double b) { return a * b; } }" }));
            Assert.Equal(6.0, (double)excel.Run("AddNumbers", 2.0, 3.0));
        }

        [Fact]
        public void SyntaxErrorThrowsWithItsLineAndColumn()
        {
            var e = Assert.Throws<CompilationException>(() => Compile(new Module { code = "public class C\n{\n    int x = ;\n}" }));

            CompilerError error = e.errors.Cast<CompilerError>().First(x => !x.IsWarning);
            Assert.Equal(3, error.Line);
            Assert.True(error.Column > 0);
            // AsString writes each entry as "(line,column): error number: text", so this checks
            // both the position and the format together.
            Assert.Contains("(3," + error.Column + "): error " + error.ErrorNumber + ": ", e.errors.AsString());
        }

        [Fact]
        public void DefaultCommandCompilesAndRuns()
        {
            excel.StatusBar = null;
            Assembly assembly = Compile(new Module { code = Resources.default_command }).GetAssembly();

            // Single requires exactly one ICommand class in the default command, since that is the
            // class Build and Run creates.
            var command = (ICommand)System.Activator.CreateInstance(assembly.GetTypes().Single(t => typeof(ICommand).IsAssignableFrom(t)));
            command.Run();

            Assert.IsType<string>(excel.StatusBar);
        }

        [Fact]
        public void UserAssemblyLoadsThroughTheResolverFromAnAbsoluteDllPath()
        {
            string folder = TestProfile.Fresh();
            string library = Path.Combine(folder, "UserLibrary.dll");
            // The library is written to disk with an absolute .dll path so the module can both
            // compile against it and have it loaded later.
            var parameters = new CompilerParameters { OutputAssembly = library };
            using (var provider = new CSharpCodeProvider())
                Assert.False(provider.CompileAssemblyFromSource(parameters,
                    "public static class UserLibrary { public static double Twice(double x) { return 2 * x; } }").Errors.HasErrors);
            var module = new Module { code = "public static class UsesLibrary { public static double Quadruple(double x) { return UserLibrary.Twice(UserLibrary.Twice(x)); } }" };
            module.referencedAssemblies.Add(library);
            List<MethodInfo> methods = MethodsOf(module);

            // A relative path, or a file not named .dll, is not taken even where it would load.
            File.Copy(library, Path.Combine(folder, "UserLibrary.bin"));
            string directory = Directory.GetCurrentDirectory();
            // With the folder as the current directory, the relative name would resolve if it were
            // accepted, so the FileNotFoundException shows it was refused.
            Directory.SetCurrentDirectory(folder);
            var ignoring = new UserAssembliesResolver();
            try
            {
                ignoring.AddRange(new List<string> { "UserLibrary.dll", Path.Combine(folder, "UserLibrary.bin") });
                Assert.Throws<FileNotFoundException>(() => Assembly.Load("UserLibrary, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"));
            }
            finally
            {
                // Closed and restored in finally so a failed assertion does not leave the working
                // directory or a resolver behind for later tests.
                ignoring.Close();
                Directory.SetCurrentDirectory(directory);
            }

            var resolver = new UserAssembliesResolver();
            resolver.AddRange(module.referencedAssemblies);
            new FunctionRegistration().RegisterMethods(methods);
            // The earlier Throws shows UserLibrary was not loaded yet, so this call depends on the
            // resolver finding it by absolute path: 3 doubled is 6, then 12.
            Assert.Equal(12.0, (double)excel.Run("Quadruple", 3.0));
            resolver.Close();
        }
    }
}
