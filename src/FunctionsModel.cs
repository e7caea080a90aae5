/*
 * Holds two module lists, one for function modules and one for command modules, each kept in a
 * Modules container whose functions list is what callers read and replace. The Init methods swap
 * in a whole container without notifying anyone. The Update methods replace the list with a single
 * module and then raise the parameterless Update event. Both containers start empty, so the
 * getters return a usable object unless an Init call passes null.
 */
using System;
using System.Collections.Generic;
using ESharper.Base;

namespace ESharper
{
    class Model
    {
        public delegate void EventHandler();
        public event EventHandler Update;

        // List of function modules in Excel Ribbon view.
        private Modules modules;

        // List of command modules in Excel Ribbon view.
        private Modules commandModules;

        public Model()
        {
            modules = new Modules();
            commandModules = new Modules();
        }

        public void InitModules(Modules newModules)
        {
            modules = newModules;
        }

        public void InitCommandModules(Modules newCommandModules)
        {
            commandModules = newCommandModules;
        }

        public Modules GetModules()
        {
            return modules;
        }

        public Modules GetCommandModules()
        {
            return commandModules;
        }

        /// <summary>
        /// Replaces the whole function list with a one-element list holding m, dropping any other
        /// modules. The existing Modules object is changed in place, so anyone already holding it
        /// from GetModules sees the new list.
        /// </summary>
        public void UpdateModule(Base.Module m)
        {
            var ml = new List<Base.Module>();
            ml.Add(m);
            modules.functions = ml;
            FireUpdate();
        }

        public void UpdateCommandModule(Base.Module m)
        {
            var ml = new List<Base.Module>();
            ml.Add(m);
            commandModules.functions = ml;
            FireUpdate();
        }

        /// <summary>
        /// Checks for subscribers first, because invoking an event with no handlers attached throws
        /// NullReferenceException.
        /// </summary>
        private void FireUpdate()
        {
            if (Update != null)
            {
                Update();
            }
        }
    }

    /// Container for function modules
    public class Modules
    {
        public List<Base.Module> functions;

        public Modules()
        {
            functions = new List<Base.Module>();
        }
    }
}
