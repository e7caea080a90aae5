/*
 * Gives the remote editor access to the add-in over WCF, with one shared instance handling every
 * request. Each operation forwards to the object returned by Application.GetController(), and that
 * call always runs inside a lambda handed to ExcelQueueInvoke, never directly on the WCF thread.
 * Reads use Invoke and send the lambda's result back to the caller. Saves, registrations and
 * running a command use BeginInvoke and return nothing.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using ESharper.Base;

namespace ESharper
{
    /// <summary>
    /// WCF Service for when a body is to be shared across processes
    /// A single instance serves all remote requests
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IPCServer : IIPCServer
    {
        /// <summary>
        /// Get all the global functions
        /// </summary>
        public Module GetGlobalFunctions()
        {
            try
            {
                // The lambda's result comes back through Invoke, so the editor gets the
                // controller's module.
                return ExcelQueueInvoke.Invoke(() =>
                {
                    return Application.GetController().GetGlobalFunctions();
                });
            }
            catch (Exception ex)
            {
                // Failures are reported through ExceptionHandler and not thrown back to the remote
                // caller, who gets the default value below.
                ExceptionHandler.UnhandledException(ex);
            }
            // Reached only when Invoke threw, so a null module tells the editor that the read
            // failed.
            return null;
        }

        /// <summary>
        /// Save the module to the workbook
        /// </summary>
        public void SaveGlobalFunctions(Module m)
        {
            try
            {
                // BeginInvoke returns no value, so this catch sees only errors from the call
                // itself. Errors raised later by SaveGlobalFunctions inside the lambda are not
                // caught here.
                ExcelQueueInvoke.BeginInvoke(() =>
                {
                    Application.GetController().SaveGlobalFunctions(m);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
        }

        /// <summary>
        /// Register global functions for the module to the workbook
        /// </summary>
        public void RegisterGlobalFunctions(Module m)
        {
            try
            {
                ExcelQueueInvoke.BeginInvoke(() =>
                {
                    Application.GetController().RegisterGlobalFunctions(m);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
        }

        /// <summary>
        /// Get all the functions defined in the workbook
        /// </summary>
        public WorkbookIDModule GetWorkbookFunctions()
        {
            try
            {
                // The controller's WorkbookIDModule is returned to the editor through Invoke, or
                // null if an exception was reported.
                return ExcelQueueInvoke.Invoke(() =>
                {
                    return Application.GetController().GetWorkbookFunctions();
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
            return null;
        }

        /// <summary>
        /// Save the module to the workbook
        /// </summary>
        public void SaveWorkbookFunctions(WorkbookIDModule wm)
        {
            try
            {
                ExcelQueueInvoke.BeginInvoke(() =>
                {
                    Application.GetController().SaveWorkbookFunctions(wm);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
        }

        /// <summary>
        /// Register workbook functions for the module to the workbook
        /// </summary>
        public void RegisterWorkbookFunctions(WorkbookIDModule wm)
        {
            try
            {
                ExcelQueueInvoke.BeginInvoke(() =>
                {
                    Application.GetController().RegisterWorkbookFunctions(wm);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
        }

        /// <summary>
        /// Get commands 
        /// </summary>
        public Module GetCommand()
        {
            try
            {
                return ExcelQueueInvoke.Invoke(() =>
                {
                    return Application.GetController().GetCommand();
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
            return null;
        }

        /// <summary>
        /// Save the command 
        /// </summary>
        public void SaveCommand(Module m)
        {
            try
            {
                ExcelQueueInvoke.BeginInvoke(() =>
                {
                    Application.GetController().SaveCommand(m);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
        }

        /// <summary>
        /// Runs the command module on Excel's queue through BeginInvoke. The editor gets no result,
        /// and can ask CanRun beforehand.
        /// </summary>
        public void RunCommand(Module m)
        {
            try
            {
                ExcelQueueInvoke.BeginInvoke(() =>
                {
                    Application.GetController().RunCommand(m);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
        }

        /// <summary>
        /// Returns whether or not we can run a command
        /// </summary>
        public bool CanRun()
        {
            try
            {
                // The answer is read through Invoke, so it reflects the controller's state when
                // the queued lambda runs.
                return ExcelQueueInvoke.Invoke(() =>
                {
                    return Application.GetController().CanRun();
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.UnhandledException(ex);
            }
            // Reached only after a reported exception, so failure to ask counts as not able to
            // run.
            return false;
        }
    }
}
