using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TeltaTia.BitsUpdate;

namespace TeltaTia
{
    public partial class MainForm
    {
        public const string UpdateManifestFileName = "UpdateManifest.xml";

        private BitsUpdater _updater;

        /// <summary>
        /// One updater for the form's life; it always reads the manifest under the current UpdateUrl.
        /// </summary>
        public BitsUpdater Updater => _updater ?? (_updater = new BitsUpdater(() => UpdateManifestUrl));

        public string UpdateUrl { get; set; } = AutomaticUpdatesUserControl.DefaultUpdateUrl;

        public string UpdateManifestUrl => string.IsNullOrEmpty(UpdateUrl) ? null : UpdateUrl.TrimEnd('/') + "/" + UpdateManifestFileName;

        public bool AutomaticUpdateEnabled { get; set; }

        public int AutomaticUpdateTime { get; set; }

        public static string InstallFolder => Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// Copies the files of sourceDirName (and its subfolders when copySubDirs) into destDirName.
        /// A destination file that cannot be overwritten (a running program) is renamed to *.tmp first.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            Directory.CreateDirectory(destDirName);
            foreach (var file in Directory.GetFiles(sourceDirName))
            {
                var target = Path.Combine(destDirName, Path.GetFileName(file));
                try
                {
                    File.Copy(file, target, true);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    File.Delete(target + ".tmp");
                    File.Move(target, target + ".tmp");
                    File.Copy(file, target);
                }
            }
            if (copySubDirs)
            {
                foreach (var dir in Directory.GetDirectories(sourceDirName))
                    DirectoryCopy(dir, Path.Combine(destDirName, Path.GetFileName(dir)), true);
            }
        }

        /// <summary>
        /// The /action:selfupdate run: waits for process /waitfor to end, then brings every installed
        /// service's files up to date from the install folder, logging into /logfile.
        /// </summary>
        public static void RunSelfUpdate(string[] args)
        {
            var options = args.Where(a => a.StartsWith("/") && a.Contains(":"))
                .ToDictionary(a => a.Substring(1, a.IndexOf(':') - 1).ToLowerInvariant(), a => a.Substring(a.IndexOf(':') + 1));

            if (options.TryGetValue("logfile", out var logFile))
            {
                fileTraceListener = new FileTraceListener(logFile);
                Trace.Listeners.Add(fileTraceListener);
            }

            if (options.TryGetValue("waitfor", out var pid))
            {
                try
                {
                    // Polled: under Mono WaitForExit returns at once for a process that is not a child.
                    using (var process = Process.GetProcessById(int.Parse(pid)))
                        while (!process.HasExited)
                            Thread.Sleep(100);
                }
                catch (ArgumentException)
                {
                }
            }

            FileTraceListener.WriteLineInfo("SelfUpdate: Updating installed services from {0}.", InstallFolder);
            using (var form = new MainForm())
            {
                form.CheckServices();
                foreach (var item in form.ServiceItems.Where(i => i.IsInstalled).ToList())
                    form.InstallService(InstallFolder, item.ServiceFolder, item);
            }
            FileTraceListener.WriteLineInfo("SelfUpdate: Finished.");
        }
    }
}
