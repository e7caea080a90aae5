/*
 * Saves modules and loads them back, both to the profile's files through Storage and to a
 * workbook's custom XML part through ExcelXMLParts, and checks that WorkbookIDMapper numbers each
 * workbook once. Tests that touch the profile start from a fresh folder so earlier files do not
 * leak in.
 */
using System.Linq;
using ESharper.Base;
using ExcelDna.Integration;
using Module = ESharper.Base.Module;
using Xunit;

namespace ESharper.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// Used both as the root element's namespace when serializing and as the key for finding
        /// the workbook's part.
        /// </summary>
        const string xmlns = "https://addin-studio.example/esharper/";

        [Fact]
        public void ModelUpdatesAreSavedAndLoadedBackWithCommandsInTheirOwnFile()
        {
            TestProfile.Fresh();
            // In a fresh profile neither file exists yet, and both loads return null rather than
            // an empty set.
            Assert.Null(Storage.Load());
            Assert.Null(Storage.LoadCommands());
            var model = new Model();
            model.Update += () =>
            {
                Storage.Save(model.GetModules());
                Storage.SaveCommands(model.GetCommandModules());
            };

            var functions = new Module { code = "functions" };
            functions.referencedAssemblies.Add("/opt/lib/Library.dll");
            model.UpdateModule(functions);
            // The command file is already written after only a functions update, with an empty
            // list, because the Update handler saves both files each time.
            Assert.Empty(Storage.LoadCommands().functions);
            model.UpdateCommandModule(new Module { code = "command" });

            Module loaded = Storage.Load().functions.Single();
            Assert.Equal("functions", loaded.code);
            // The reference path survives the round trip exactly as it was entered.
            Assert.Equal(new[] { "/opt/lib/Library.dll" }, loaded.referencedAssemblies);
            Assert.Equal("command", Storage.LoadCommands().functions.Single().code);
        }

        [Fact]
        public void WorkbookKeepsOnePartWithTheLastSavedModuleAndRegistersIt()
        {
            var workbook = new Workbook();
            Assert.Null(ExcelXMLParts.Load(workbook, xmlns));

            SaveToWorkbook(workbook, "public static class W { public static double WorkbookScale(double x) { return x; } }");
            SaveToWorkbook(workbook, "public static class W { public static double WorkbookScale(double x) { return 3 * x; } }");
            // Saving twice leaves a single part, so a save replaces the workbook's earlier part
            // rather than adding another.
            Assert.Single(workbook.CustomXMLParts.SelectByNamespace(xmlns));

            Module loaded = Storage.LoadFromString(ExcelXMLParts.Load(workbook, xmlns), xmlns).functions.Single();
            new FunctionRegistration().RegisterWorkbookMethods(workbook, FunctionsTests.MethodsOf(loaded));
            dynamic excel = ExcelDnaUtil.Application;
            // 3 * 2 = 6 only if the second save was the one loaded and registered.
            Assert.Equal(6.0, (double)excel.Run("WorkbookScale", 2.0));
        }

        static void SaveToWorkbook(Workbook workbook, string code)
        {
            var modules = new Modules();
            modules.functions.Add(new Module { code = code });
            ExcelXMLParts.Save(workbook, Storage.SerializeToString(modules, xmlns), xmlns);
        }

        [Fact]
        public void WorkbookIDMapperKeepsOneIDAWorkbookAndGivesBackOnlyTheWorkbooksItNumbered()
        {
            var mapper = new WorkbookIDMapper();
            var workbook = new Workbook();
            int id = mapper.GetID(workbook);

            Assert.Equal(id, mapper.GetID(workbook));
            Assert.Same(workbook, mapper.GetWorkbook(id));
            // An id the mapper never gave out returns null instead of some other workbook.
            Assert.Null(mapper.GetWorkbook(id + 1));
            Assert.NotEqual(id, mapper.GetID(new Workbook()));
        }
    }
}
