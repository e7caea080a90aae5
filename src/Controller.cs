/*
 * Runs an Excel add-in in which users write C# modules, compile them in memory, and either
 * register their public static methods as worksheet functions or run them as a command. The
 * constructor builds the collaborators and loads stored modules into the model, then subscribes so
 * each later model update writes modules back to storage. Global functions and commands live in
 * the model and storage, while workbook functions are serialized into an XML part of the workbook
 * itself. Editor panes are created once per kind, or once per workbook, and reused, and their
 * Save, Compile and Action events route back into this class. Registration and command runs are
 * queued through ExcelCommandInvoke instead of being called directly.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Collections.Generic;
using ExcelDna.Integration;
using Microsoft.Win32;
using ESharper.Base;
using Module = ESharper.Base.Module;

namespace ESharper
{
	class Controller
	{
		Model model;
		ReferenceManager referenceManager;
		FunctionRegistration functionRegistration;
		LicenseManager licenseManager;
		CTPManager ctpManager;
		IPCServiceHost serviceHost;
		/// <summary>
		/// Lets the WorkbookIDModule methods refer to a workbook by an ID and get the workbook
		/// object back later.
		/// </summary>
		WorkbookIDMapper workbookIDMapper;
		ExcelDialogOwner dialogOwner;
		UserAssembliesResolver userAssembliesResolver;

		public Controller()
		{
			// Should be the first thing we invoke on the main thread.
			ExcelQueueInvoke.Initialize();

			model = new Model();
			referenceManager = new ReferenceManager();
			functionRegistration = new FunctionRegistration();
			licenseManager = new LicenseManager();
			ctpManager = new CTPManager();
			serviceHost = new IPCServiceHost();
			workbookIDMapper = new WorkbookIDMapper();
			dialogOwner = new ExcelDialogOwner();
			userAssembliesResolver = new UserAssembliesResolver();
			
			// Load runs before the Update handler is attached, so any update raised while the
			// model is being initialised does not trigger a Save.
			Load();

			model.Update += OnModelUpdate;

			licenseManager.CheckRegistration();
		}

		public void RegisterFunctions()
		{
			if (!CanRun())
				return;

			var modules = model.GetModules();
			// At startup only the first stored functions module is registered. If none is stored,
			// nothing is registered and no default module is used.
			if (modules.functions.Count > 0)
				RegisterModule(modules.functions[0]);
		}

		public bool CanRun()
		{
			return licenseManager.CanRun();
		}

		#region UI callbacks

		public void OnEditFunctions()
		{
			if (!CanRun())
				return;
			// If a global editor pane already exists it is only activated, so edits in it are
			// kept.
			CTPHelper ctp = ctpManager.FindGlobal();
			if (ctp == null)
			{
				var module = GetGlobalFunctions();
				var editor = new EditModuleControl(new TextCodeEditor(module.code), module, EditModuleControl.ActionType.BuildAndRegister, dialogOwner);
				editor.Save += OnFunctionsSave;
				editor.Compile += OnFunctionsCompile;
				editor.Action += OnFunctionsRegister;
				ctp = ctpManager.Create(editor, EditorWindowTitle.GlobalFunctions);
				ctpManager.SetGlobal(ctp);
			}
			ctp.Activate();
		}

		public void OnEditWorkbookFunctions()
		{
			if (!CanRun())
				return;
			dynamic excel = ExcelDnaUtil.Application;
			dynamic activeWorkbook = excel?.ActiveWorkbook;
			// The null-conditional at the line above also makes this branch cover the case where
			// no Application object is available.
			if (activeWorkbook == null)
			{
				MessageBox.Show("Please open a workbook first.", "E#",
					MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			CTPHelper ctp = ctpManager.FindWorkbook(activeWorkbook);
			if (ctp == null)
			{
				// LoadFromWorkbook returns null when the workbook has no saved part, and
				// FirstModule then falls back to the default module text.
				Module module = FirstModule(LoadFromWorkbook(activeWorkbook));
				var editor = new EditModuleControl(new TextCodeEditor(module.code), module, EditModuleControl.ActionType.BuildAndRegister, dialogOwner);
				// The lambdas capture activeWorkbook, so this pane always saves to and registers
				// for the workbook it was opened on, even after another workbook becomes active.
				editor.Save += m => OnWorkbookFunctionsSave(activeWorkbook, m);
				editor.Compile += OnFunctionsCompile;
				editor.Action += m => OnWorkbookFunctionsRegister(activeWorkbook, m);
				ctp = ctpManager.Create(editor, EditorWindowTitle.WorkbookFunctions);
				ctpManager.AddWorkbook(ctp, activeWorkbook);
			}
			ctp.Activate();
		}

		public void OnEditCommand()
		{
			if (!CanRun())
				return;
			CTPHelper ctp = ctpManager.FindCommand();
			if (ctp == null)
			{
				var module = GetCommand();
				var editor = new EditModuleControl(new TextCodeEditor(module.code), module, EditModuleControl.ActionType.BuildAndRun, dialogOwner);
				editor.Save += OnCommandSave;
				// The command editor shares the functions compile handler, which only checks that
				// the code compiles.
				editor.Compile += OnFunctionsCompile;
				editor.Action += OnCommandRun;
				ctp = ctpManager.Create(editor, EditorWindowTitle.Command);
				ctpManager.SetCommand(ctp);
			}
			ctp.Activate();
		}

		public void OnEmailSupport()
		{
			MiscHelpers.StartShellCommand(@"mailto:support@addin-support.example?Subject=ESharper");
		}

		public void OnAbout()
		{
			var dialog = new AboutDialog(licenseManager.RegistrationStatus(), !licenseManager.IsRegistered());
			dialog.StartRegistration += OnStartLicenseRegistration;
			ExcelHelpers.SetOwnerToExcel(dialog);
			dialog.ShowDialog();
		}

		public Module GetGlobalFunctions()
		{
			return FirstModule(model.GetModules());
		}

		public void SaveGlobalFunctions(Module m)
		{
			model.UpdateModule(m);
		}

		public void RegisterGlobalFunctions(Module m)
		{
			// Since we're doing something that might call back into Excel (via the ExcelDNA ShimXlL integration)
			// we have to use the technique of queueing it to be run from a command callback.
			ExcelCommandInvoke.Invoke(() => RegisterModule(m));
			ExcelCommands.Recalculate();
		}

		public WorkbookIDModule GetWorkbookFunctions()
		{
			var wm = new WorkbookIDModule();
			dynamic excel = ExcelDnaUtil.Application;
			dynamic activeWorkbook = excel?.ActiveWorkbook;
			if (activeWorkbook != null)
			{
				// The workbook is handed out as a mapper ID instead of the dynamic workbook
				// object. The ID stays unset when no workbook is active.
				wm.workbook = workbookIDMapper.GetID(activeWorkbook);
				wm.module = FirstModule(LoadFromWorkbook(activeWorkbook));
			}
			return wm;
		}

		public void SaveWorkbookFunctions(WorkbookIDModule wm)
		{
			// This returns silently when there is no ID, or when the mapper can no longer resolve
			// the ID to a workbook.
			if (!wm.workbook.HasValue)
				return;
			dynamic workbook = workbookIDMapper.GetWorkbook(wm.workbook.Value);
			if (workbook == null)
				return;
			OnWorkbookFunctionsSave(workbook, wm.module);
		}

		public void RegisterWorkbookFunctions(WorkbookIDModule wm)
		{
			if (!wm.workbook.HasValue)
				return;
			dynamic workbook = workbookIDMapper.GetWorkbook(wm.workbook.Value);
			if (workbook == null)
				return;
			OnWorkbookFunctionsRegister(workbook, wm.module);
		}

		public Module GetCommand()
		{
			return FirstCommandModule(model.GetCommandModules());
		}

		public void SaveCommand(Module m)
		{
			model.UpdateCommandModule(m);
		}

		public void RunCommand(Module m)
		{
			// Since we're doing something that might call back into Excel (invoking commands via the Excel object model)
			// we have to queue it to be run from a command callback.
			// See https://groups.google.com/forum/#!topic/exceldna/68_SRk9ODUM
			ExcelCommandInvoke.Invoke(() => RunModule(m));
		}

		#endregion

		public void Close()
		{
			serviceHost.Close();
			userAssembliesResolver.Close();
		}

		Module FirstModule(Modules modules)
		{
			// A null list makes `null > 0` false, and an empty list gives `0 > 0` false. Both are
			// negated to true, so the default module is returned.
			if (modules == null || !(modules.functions?.Count > 0))
				return CreateDefaultFunctionsModule();
			return modules.functions[0];
		}

		Module FirstCommandModule(Modules modules)
		{
			// Command modules are stored in the same functions list of Modules, but the fallback
			// is the default command text.
			if (modules == null || !(modules.functions?.Count > 0))
				return CreateDefaultCommandModule();
			return modules.functions[0];
		}

		bool OnStartLicenseRegistration(Window owner)
		{
			licenseManager.StartRegistration(owner);
			// Returns the status after the registration flow so the caller can tell whether it
			// succeeded.
			return licenseManager.IsRegistered();
		}

		void RegisterModule(Module module)
		{
			// A null result means compilation failed, and CompileModule has already shown the
			// errors.
			var methods = CompileMethodsForRegistration(module);
			if (methods == null)
				return;
			// Referenced assemblies are added to the resolver before registration and are not
			// removed here, so they stay resolvable for the registered functions.
			userAssembliesResolver.AddRange(module.referencedAssemblies);
			functionRegistration.RegisterMethods(methods);
		}

		void RunModule(Module module)
		{
			var results = CompileModule(module);
			if (results == null)
				return;
			// If no command is created from the assembly, the method returns before the references
			// are added.
			var command = Activator.CreateCommand(results.GetAssembly());
			if (command == null)
				return;
			userAssembliesResolver.AddRange(module.referencedAssemblies);
			// Exceptions from user code are shown in a message box instead of propagating out of
			// the queued callback.
			try
			{
				command.Run();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString(), "[E#] Command run exception", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				// The references are removed in finally, so they are resolvable only while the
				// command runs.
				userAssembliesResolver.RemoveRange(module.referencedAssemblies);
			}
		}

		void RegisterWorkbookModule(dynamic workbook, Module module)
		{
			var methods = CompileMethodsForRegistration(module);
			if (methods == null)
				return;
			userAssembliesResolver.AddRange(module.referencedAssemblies);
			functionRegistration.RegisterWorkbookMethods(workbook, methods);
		}

		List<MethodInfo> CompileMethodsForRegistration(Module module)
		{
			var results = CompileModule(module);
			if (results == null)
				return null;
			// Only public static methods of the compiled assembly are candidates for registration.
			return AssemblyParser.GetMethods(results.GetAssembly(), BindingFlags.Public | BindingFlags.Static);
		}

		ICompilerResults CompileModule(Module module)
		{
			// results stays null when a CompilationException is caught. Other exception types
			// propagate to the caller.
			ICompilerResults results = null;
			try
			{
				// The using block ends the wait cursor even when compilation throws.
				using (new WaitCursor())
				{
					results = Compiler.CompileInMemory(module, referenceManager.GetAllReferences(module.referencedAssemblies));
				}
			}
			catch (CompilationException e)
			{
				ShowCompilationErrors(e);
			}
			return results;
		}

		Module CreateDefaultFunctionsModule()
		{
			return new Module() { code = Resources.default_module };
		}

		Module CreateDefaultCommandModule()
		{
			return new Module() { code = Resources.default_command };
		}

		void OnModelUpdate()
		{
			Save();
		}

		void OnFunctionsSave(Module module)
		{
			SaveGlobalFunctions(module);
		}

		void OnCommandSave(Module module)
		{
			SaveCommand(module);
		}

		static string xmlPartsNamespace = "https://addin-studio.example/esharper/";

		void OnWorkbookFunctionsSave(dynamic workbook, Module module)
		{
			// A fresh Modules holding just this one module is serialized, which matches
			// FirstModule reading only the first entry on load.
			var modules = new Modules();
			modules.functions.Add(module);
			ExcelXMLParts.Save(workbook, Storage.SerializeToString(modules, xmlPartsNamespace), xmlPartsNamespace);
		}

		void OnFunctionsCompile(Module module)
		{
			using (new WaitCursor())
			{
				// The compiled result is discarded. Unlike CompileModule, no CompilationException
				// is caught here, so errors propagate to the editor that raised Compile.
				Compiler.CompileInMemory(module, referenceManager.GetAllReferences(module.referencedAssemblies));
			}
		}

		void OnFunctionsRegister(Module module)
		{
			RegisterGlobalFunctions(module);
		}

		void OnCommandRun(Module module)
		{
			RunCommand(module);
		}

		void OnWorkbookFunctionsRegister(dynamic workbook, Module module)
		{
			// Since we're doing something that might call back into Excel (via the ExcelDNA ShimXlL integration)
			// we have to use the technique of queueing it to be run from a command callback.
			ExcelCommandInvoke.Invoke(() => RegisterWorkbookModule(workbook, module));
			ExcelCommands.Recalculate();
		}

		void Save()
		{
			try
			{
				// Functions and commands are written separately. If the first write throws, the
				// second one is skipped.
				Storage.Save(model.GetModules());
				Storage.SaveCommands(model.GetCommandModules());
			}
			catch (ApplicationException e)
			{
				MessageBox.Show(e.Message, "[E#] Save settings", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		void Load()
		{
			try
			{
				var modules = Storage.Load();
				// A null result from storage leaves the model as constructed, so the editors fall
				// back to default modules.
				if (modules != null)
					model.InitModules(modules);
				var commands = Storage.LoadCommands();
				if (commands != null)
					model.InitCommandModules(commands);
			}
			catch (ApplicationException e)
			{
				MessageBox.Show(e.Message, "[E#] Load settings", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		Modules LoadFromWorkbook(dynamic workbook)
		{
			// The same namespace string is used both to find the XML part and to deserialize it,
			// so it must match the one used in OnWorkbookFunctionsSave.
			string moduleString = ExcelXMLParts.Load(workbook, xmlPartsNamespace);
			if (moduleString == null)
				return null;
			return Storage.LoadFromString(moduleString, xmlPartsNamespace);
		}

		static void ShowCompilationErrors(CompilationException e)
		{
			MessageBox.Show(e.errors.AsString(), "E# compilation errors", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}
