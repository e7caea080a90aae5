/*
 * The WCF contract that the remote editor calls over the named pipe, and the pipe's addresses,
 * which the editor shares.
 */
using System.ServiceModel;

namespace ESharper.Base {
	[ServiceContract]
	public interface IIPCServer {
		[OperationContract]
		Module GetGlobalFunctions();

		[OperationContract]
		void SaveGlobalFunctions(Module m);

		[OperationContract]
		void RegisterGlobalFunctions(Module m);

		[OperationContract]
		WorkbookIDModule GetWorkbookFunctions();

		[OperationContract]
		void SaveWorkbookFunctions(WorkbookIDModule wm);

		[OperationContract]
		void RegisterWorkbookFunctions(WorkbookIDModule wm);

		[OperationContract]
		Module GetCommand();

		[OperationContract]
		void SaveCommand(Module m);

		[OperationContract]
		void RunCommand(Module m);

		[OperationContract]
		bool CanRun();
	}

	public static class IPCPipe {
		public const string PipeRoot = "net.pipe://localhost/ESharper";
		public const string PipeName = "IPCServer";
	}
}
