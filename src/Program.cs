/*
 * Starts the program: enables visual styles before any window exists, then runs the message loop
 * until the MainForm closes.
 */
using System;
using System.Windows.Forms;
using Allabex.WindowsServiceManager.Forms;

namespace Allabex.WindowsServiceManager
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
