/*
 * Stand-in for Excel-DNA's integration API, with only the members ESharper calls. Excel-DNA is not
 * served here and Excel does not run here: macros queued for Excel's main thread run at once on the
 * calling thread, and registered methods go into the function table of the stand-in Excel.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ExcelDna.Integration
{
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelCommandAttribute : Attribute
    {
    }

    public delegate void ExcelAction();

    public static class ExcelAsyncUtil
    {
        public static void QueueAsMacro(ExcelAction action)
        {
            action();
        }
    }

    public static class ExcelIntegration
    {
        internal static readonly Dictionary<string, MethodInfo> functions = new Dictionary<string, MethodInfo>();

        public static void RegisterMethods(List<MethodInfo> methods)
        {
            lock (functions)
            {
                foreach (MethodInfo method in methods)
                    functions[method.Name] = method;
            }
        }
    }

    public static class ExcelDnaUtil
    {
        static readonly Lazy<Application> application = new Lazy<Application>(() => new Application());

        public static object Application
        {
            get { return application.Value; }
        }

        public static IntPtr WindowHandle
        {
            get { return IntPtr.Zero; }
        }
    }
}
