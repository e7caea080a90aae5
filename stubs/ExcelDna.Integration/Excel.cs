/*
 * Stand-in for the Excel application that ESharper reaches through dynamic, as it reaches the real
 * one: the active workbook with its custom XML parts, the active sheet, the status bar, and Run,
 * which calls a registered worksheet function or an [ExcelCommand] macro by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ExcelDna.Integration
{
    public class Application
    {
        public Workbook ActiveWorkbook { get; set; }

        public Worksheet ActiveSheet { get; } = new Worksheet();

        public object StatusBar { get; set; }

        public object Run(string name, params object[] args)
        {
            MethodInfo method;
            lock (ExcelIntegration.functions)
                ExcelIntegration.functions.TryGetValue(name, out method);
            if (method == null)
                method = FindCommand(name);
            if (method == null)
                throw new ArgumentException("Cannot run the macro '" + name + "'.");
            try
            {
                return method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static MethodInfo FindCommand(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // Under Mono the add-in's WPF types cannot load; the others still can.
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static);
                    if (method != null && method.IsDefined(typeof(ExcelCommandAttribute), false))
                        return method;
                }
            }
            return null;
        }
    }

    public class Worksheet
    {
        public void Calculate()
        {
            // The stand-in has no cells, so there is nothing to recalculate.
        }
    }

    public class Workbook
    {
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();
    }

    public class CustomXMLParts
    {
        readonly List<CustomXMLPart> parts = new List<CustomXMLPart>();

        public CustomXMLPart Add(string xml)
        {
            var part = new CustomXMLPart(this, xml);
            parts.Add(part);
            return part;
        }

        public List<CustomXMLPart> SelectByNamespace(string ns)
        {
            return parts.Where(p => XDocument.Parse(p.XML).Root.Name.NamespaceName == ns).ToList();
        }

        internal void Remove(CustomXMLPart part)
        {
            parts.Remove(part);
        }
    }

    public class CustomXMLPart
    {
        readonly CustomXMLParts owner;

        internal CustomXMLPart(CustomXMLParts owner, string xml)
        {
            this.owner = owner;
            XML = xml;
        }

        public string XML { get; }

        public void Delete()
        {
            owner.Remove(this);
        }
    }
}
