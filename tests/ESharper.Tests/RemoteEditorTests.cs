using Xunit;

namespace ESharper.Tests
{
    public class RemoteEditorTests
    {
        // Opening checks IIPCServer as a WCF contract of IPCServer and listens on the pipe. Mono has
        // no named pipe client, so the editor's side of the pipe is not tried here.
        [Fact]
        public void ServiceHostOpensItsNamedPipeAndCloses()
        {
            var host = new IPCServiceHost();
            host.Close();
        }

        // The editor gets a workbook's id and later saves to it, so one workbook keeps one id.
        [Fact]
        public void WorkbookKeepsItsIDAcrossCalls()
        {
            var mapper = new WorkbookIDMapper();
            var workbook = new ExcelDna.Integration.Workbook();
            int id = mapper.GetID(workbook);
            Assert.Equal(id, mapper.GetID(workbook));
            Assert.NotEqual(id, mapper.GetID(new ExcelDna.Integration.Workbook()));
            Assert.Same(workbook, mapper.GetWorkbook(id));
        }
    }
}
