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
    }
}
