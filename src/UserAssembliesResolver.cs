/*
 * Lets the runtime find user-supplied DLLs that lie outside its normal probing paths. The
 * constructor hooks AppDomain.AssemblyResolve, and AddRange and RemoveRange maintain a list of
 * absolute .dll paths. OnResolve loads the first listed file whose name matches the requested
 * assembly's simple name. Close unhooks the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ESharper
{
    class UserAssembliesResolver
    {
        private List<string> assemblies;

        public UserAssembliesResolver()
        {
            assemblies = new List<string>();
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolve);
        }

        public void Close()
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // they wrap the same method on the same object.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnResolve);
        }

        /// <summary>
        /// Relative paths and files not ending in .dll are skipped silently. Duplicates are kept,
        /// and each Remove call takes out only the first matching entry.
        /// </summary>
        public void AddRange(List<string> paths)
        {
            foreach (string path in paths)
            {
                if (IsAbsolutePath(path))
                {
                    assemblies.Add(path);
                }
            }
        }

        public void RemoveRange(List<string> paths)
        {
            foreach (string path in paths)
            {
                if (IsAbsolutePath(path))
                {
                    assemblies.Remove(path);
                }
            }
        }

        private bool IsAbsolutePath(string path)
        {
            try
            {
                // The extension is compared ignoring case, so a rooted path ending in .DLL is
                // accepted while a bare file name such as Foo.dll is rejected as not rooted.
                return Path.IsPathRooted(path) && String.Equals(Path.GetExtension(path), ".dll", StringComparison.CurrentCultureIgnoreCase);
            }
            catch {
                // Path.GetExtension can throw ArgumentException exception
            }
            return false;
        }

        private Assembly OnResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                foreach (string path in assemblies)
                {
                    string fileName = Path.GetFileNameWithoutExtension(path);
                    // args.Name is a full assembly name whose simple name is followed by a comma
                    // and the version fields. Matching the file name plus a comma avoids treating
                    // a request for Foo.Bar as Foo. Version and culture are not compared.
                    if (args.Name.StartsWith(fileName + ",", StringComparison.CurrentCultureIgnoreCase))
                    {
                        return Assembly.LoadFrom(path);
                    }
                }
            }
            catch (Exception e)
            {
                // Load failures are reported, and null is returned so the runtime carries on with
                // its normal failure handling.
                ExceptionHandler.UnhandledException(e);
            }
            return null;
        }
    }
}
