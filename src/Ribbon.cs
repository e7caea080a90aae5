/*
 * Excel ribbon callbacks built on Excel-DNA's ExcelRibbon. Each button handler forwards to the
 * matching method on the controller returned by Application.GetController(), and OnDisconnection
 * closes that controller when the add-in is unloaded. Every handler catches all exceptions and
 * passes them to ExceptionHandler.UnhandledException, so controller errors do not escape into
 * Excel. The IRibbonControl argument is not used by any handler.
 */
using ESharper.Base;
using ExcelDna.Integration.CustomUI;
using System;
using System.Runtime.InteropServices;

namespace ESharper
{
    /// <summary>
    /// ComVisible is required because Office invokes ribbon callbacks through COM.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : ExcelRibbon
    {
        /// Callback for OnEditFunctions control 
        public void OnEditFunctions(IRibbonControl control)
        {
            try
            {
                Application.GetController().OnEditFunctions();
            }
            catch (Exception e)
            {
                ExceptionHandler.UnhandledException(e);
            }
        }

        /// Callback for OnEditWorkbookFunctions control 
        public void OnEditWorkbookFunctions(IRibbonControl control)
        {
            try
            {
                Application.GetController().OnEditWorkbookFunctions();
            }
            catch (Exception e)
            {
                ExceptionHandler.UnhandledException(e);
            }
        }

        /// Callback for OnEditCommand control 
        public void OnEditCommand(IRibbonControl control)
        {
            try
            {
                Application.GetController().OnEditCommand();
            }
            catch (Exception e)
            {
                ExceptionHandler.UnhandledException(e);
            }
        }

        /// Callback for Email Support control 
        public void OnEmailSupport(IRibbonControl control)
        {
            try
            {
                Application.GetController().OnEmailSupport();
            }
            catch (Exception e)
            {
                ExceptionHandler.UnhandledException(e);
            }
        }

        /// Callback for OnAbout control 
        public void OnAbout(IRibbonControl control)
        {
            try
            {
                Application.GetController().OnAbout();
            }
            catch (Exception e)
            {
                ExceptionHandler.UnhandledException(e);
            }
        }

        /// <summary>
        /// Excel calls this when the add-in is unloaded; RemoveMode and custom are ignored.
        /// </summary>
        public override void OnDisconnection(ExcelDna.Integration.Extensibility.ext_DisconnectMode RemoveMode, ref Array custom)
        {
            try
            {
                Application.GetController().Close();
            }
            catch (Exception e)
            {
                ExceptionHandler.UnhandledException(e);
            }
        }
    }
}
