/*
 * Stand-in for Excel-DNA's ribbon and custom task pane API, with only the members ESharper calls.
 * Excel is not here, so a task pane is a plain object whose visibility can be set and read.
 */
using System;

namespace ExcelDna.Integration.CustomUI
{
    public abstract class ExcelRibbon
    {
        public virtual void OnDisconnection(Extensibility.ext_DisconnectMode RemoveMode, ref Array custom)
        {
        }
    }

    public interface IRibbonControl
    {
    }

    public class CustomTaskPane
    {
        public bool Visible { get; set; }
    }

    public static class CustomTaskPaneFactory
    {
        public static CustomTaskPane CreateCustomTaskPane(object userControl, string title)
        {
            return new CustomTaskPane();
        }
    }
}

namespace ExcelDna.Integration.Extensibility
{
    public enum ext_DisconnectMode
    {
        ext_dm_HostShutdown = 0
    }
}
