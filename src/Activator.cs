/*
 * Builds a command object from an assembly by scanning its types for the first one that implements
 * ICommand and creating it through its parameterless constructor. If the assembly's types cannot
 * be loaded during the scan, the loader messages are shown in a message box and the exception is
 * then rethrown.
 */
using System.Reflection;
using System;
using ESharperExt;
using ESharper.Base;
using System.Windows;
using System.ServiceModel;

namespace ESharper
{
   class Activator
   {
      public static ICommand CreateCommand(Assembly a)
      {
         Type funcType = FindType(a, typeof(ICommand));
         // No type implementing ICommand means no command; callers receive null.
         if (funcType == null) return null;
         return System.Activator.CreateInstance(funcType) as ICommand;
      }

      static Type FindType(Assembly a, Type type)
      {
         try
         {            
            Type[] types = a.GetTypes();
            foreach (Type t in types)
            {
               Type[] interfaces = t.GetInterfaces();
               foreach (Type i in interfaces)
               {
                  // Only the exact interface type matches, and the first match in GetTypes order
                  // wins.
                  if (i == type)
                  {                     
                     return t;
                  }
               }
            }
         }
         catch (ReflectionTypeLoadException e)
         {
            string msg = "";
            if (e.LoaderExceptions != null)
            {
               foreach (Exception ex in e.LoaderExceptions)
               {
                  msg += ex.Message + Environment.NewLine;
               }
            }
            MessageBox.Show(msg, "[E#] Activator ReflectionTypeLoadException.", MessageBoxButton.OK, MessageBoxImage.Error);
            // The bare rethrow keeps the original stack trace after the user has seen the message.
            throw;
         }
         return null;
      }
   }
}
