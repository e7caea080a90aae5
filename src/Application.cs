/*
 * Creates one Controller when the type initializes and returns that same instance to every caller.
 */
using ExcelDna.Integration;
using ESharperExt;
using ESharper.Base;

namespace ESharper
{
   class Application
   {
      public static Controller GetController()
      {
         return controller;
      }

      static Controller controller = new Controller();
   }
}
