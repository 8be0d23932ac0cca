/*
 * Entry point. A "/action:selfupdate" argument, in any case, runs only MainForm.RunSelfUpdate,
 * before any logging is set up. Otherwise the program logs to a dated file under BaseFolder\Logs
 * and runs MainForm, sending UI-thread exceptions to ExceptionHandler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TeltaTia
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Any(x => string.Equals(x, "/action:selfupdate", StringComparison.OrdinalIgnoreCase)))
            {
                MainForm.RunSelfUpdate(args);
                return;
            }

            // The date is taken once, so a session running past midnight keeps writing to the file
            // of the day it started.
            MainForm.fileTraceListener = new FileTraceListener(Path.Combine(MainForm.BaseFolder, "Logs",
                string.Format("ASDataCollectionServiceAdmin_{0:yyyyMMdd}.log", DateTime.Now)));
            Trace.Listeners.Add(MainForm.fileTraceListener);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var mainForm = new MainForm();
            Application.ThreadException += (sender, e) => mainForm.ExceptionHandler(sender, e.Exception);
            Application.Run(mainForm);
        }
    }
}
