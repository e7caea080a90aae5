/*
 * Gathers every method matching the given binding flags from all types in an assembly into one
 * flat list, grouped in type order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ESharper
{
   class AssemblyParser
   {
      public static List<MethodInfo> GetMethods(Assembly a, BindingFlags f)
      {
         List<MethodInfo> methodList = new List<MethodInfo>();
         // A ReflectionTypeLoadException from GetTypes is not caught here and reaches the caller.
         Type[] types = a.GetTypes();
         foreach (Type t in types)
         {
            MethodInfo[] methods = t.GetMethods(f);
            foreach (MethodInfo m in methods)
            {
               methodList.Add(m);
            }
         }
         return methodList;
      }
   }
}
