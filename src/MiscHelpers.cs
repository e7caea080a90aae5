/*
 * Two static helpers: one builds a WPF image from a file in the add-in assembly's Resources folder
 * through a pack URI, and one hands a command to the shell while discarding Win32 start failures.
 */
using System;
using System.Diagnostics;
using System.Windows;
using ESharper.Base;
using ExcelDna.Integration;
using Microsoft.Win32;

namespace ESharper
{
    class MiscHelpers
    {
        public static System.Windows.Media.Imaging.BitmapImage ResourceImage(string resource)
        {
            return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ESharper;component/Resources/" + resource));
        }

        public static void StartShellCommand(string command)
        {
            try
            {
                // Process.Start with a single string goes through the shell, so a program path,
                // document or URL all work. Win32Exception, raised for example when no program is
                // associated, is swallowed; other exceptions still propagate.
                Process.Start(command);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // ignore error
            }
        }
    }
}
