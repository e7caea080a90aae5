/*
 * On add-in load, Excel-DNA calls AutoOpen, which registers functions through the shared
 * controller and hands any exception to ExceptionHandler instead of letting it escape.
 */
using System;
using ExcelDna.Integration;
using ESharperExt;
using ESharper.Base;

namespace ESharper
{
   public class AddIn : IExcelAddIn
   {
      public void AutoOpen()
      {
         try
         {
            Application.GetController().RegisterFunctions();
         }
         catch (Exception ex)
         {
            ExceptionHandler.UnhandledException(ex);
         }                  
      }

      public void AutoClose()
      {
      }
   }
}
