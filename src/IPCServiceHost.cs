/*
 * Hosts IPCServer on a named pipe at IPCPipe.PipeRoot, with the endpoint IPCPipe.PipeName, for as
 * long as the object lives. The constructor opens the host, and Close shuts it down.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using ESharper.Base;

namespace ESharper
{
    class IPCServiceHost
    {
        ServiceHost host;
        public IPCServiceHost()
        {
            host = new ServiceHost(typeof(IPCServer), new System.Uri[] { new System.Uri(IPCPipe.PipeRoot) });
            // The binding and address must match those the editor uses to connect.
            host.AddServiceEndpoint(typeof(IIPCServer), new NetNamedPipeBinding(), IPCPipe.PipeName);
            try
            {
                // If the address is already taken, the host stays unopened, and nothing else here
                // tells the caller that it failed.
                host.Open();
            }
            catch (AddressAlreadyInUseException)
            {
                // Seems an instance of Excel is already running (presumably a test instance), so use that one,
                // and this one will connect out to the other anyway
            }
        }

        /// <summary>
        /// Closes down the host
        /// </summary>
        public void Close()
        {
            host.Close();
        }
    }
}
