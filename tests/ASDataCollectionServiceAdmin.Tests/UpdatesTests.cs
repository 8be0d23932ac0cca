/*
 * Tests BitsUpdater's check and download against a local HttpListener that serves byte arrays from
 * the files dictionary, plus MainForm's self-update and directory copy. Each test gets a fresh
 * listener on its own port, and the updater reads the manifest URL from a lambda. The updater's
 * four events are recorded as text in events. Every event except progress sets done, so Wait
 * returns once a check, download or error has finished, with any earlier progress lines kept in
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TeltaTia;
using TeltaTia.BitsUpdate;
using Xunit;

namespace ASDataCollectionServiceAdmin.Tests
{
    public class UpdatesTests : IDisposable
    {
        /// <summary>
        /// Filled by the test before it starts a request and read by the server thread.
        /// </summary>
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private readonly BitsUpdater updater;
        private readonly List<string> events = new List<string>();
        private readonly ManualResetEventSlim done = new ManualResetEventSlim();

        public UpdatesTests()
        {
            // Binding port 0 lets the system pick a free loopback port, which is then released and
            // reused for the HttpListener prefix.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port + "/updates/";
            tcp.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // A background thread cannot keep the test process alive after the run.
            new Thread(Serve) { IsBackground = true }.Start();

            updater = new BitsUpdater(() => url + MainForm.UpdateManifestFileName);
            updater.UpdateChecked += (s, e) => Add("checked " + e.UpdatesAvailable, true);
            updater.UpdateDownloadProgressChanged += (s, e) => Add("progress " + e.BytesTransferred + "/" + e.BytesTotal, false);
            updater.UpdateDownloaded += (s, e) => Add("downloaded", true);
            updater.UpdateDownloadError += (s, e) => Add("error " + e.Description, true);
        }

        private void Add(string text, bool last)
        {
            // Events may be raised off the test thread, so adds are locked.
            lock (events)
                events.Add(text);
            if (last)
                done.Set();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends this loop and the
                // thread.
                try { context = listener.GetContext(); } catch { return; }
                // The file name is the path after /updates/. Anything not in files gets a 404 with
                // an empty body.
                var name = context.Request.Url.AbsolutePath.Substring("/updates/".Length);
                if (files.TryGetValue(name, out var body))
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        private void Manifest(string version)
        {
            // The manifest gives the version to compare and names update.zip as the archive.
            files[MainForm.UpdateManifestFileName] = Encoding.UTF8.GetBytes(
                "<UpdateManifest><Version>" + version + "</Version><Archive>update.zip</Archive></UpdateManifest>");
        }

        private List<string> Wait()
        {
            // Fails after 20 seconds without a final event. The list returned is the live one,
            // read after done is set.
            Assert.True(done.Wait(20000), "no final event");
            return events;
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Theory]
        [InlineData("newer", true)]
        [InlineData("same", false)]
        [InlineData("older", false)]
        public void CheckComparesManifestVersionWithProgram(string which, bool available)
        {
            var v = typeof(MainForm).Assembly.GetName().Version;
            // Newer is one major version above the program assembly's version, same is that exact
            // version, and older is 0.0.0.0. Only newer reports updates available, and there must
            // be exactly one event.
            Manifest(which == "newer" ? new Version(v.Major + 1, 0, 0, 0).ToString() : which == "same" ? v.ToString() : "0.0.0.0");
            updater.CheckForUpdatesAsync();
            Assert.Equal(new[] { "checked " + available }, Wait());
        }

        [Fact]
        public void DownloadReportsProgressThenStoresArchive()
        {
            Manifest("99.0.0.0");
            // Seed 1 makes the random archive the same on every run.
            var archive = new byte[200000];
            new Random(1).NextBytes(archive);
            files["update.zip"] = archive;
            updater.Download();
            var log = Wait();
            // The last progress report shows the full size just before the downloaded event, and
            // the stored file must match byte for byte.
            Assert.Equal("progress 200000/200000", log[log.Count - 2]);
            Assert.Equal("downloaded", log[log.Count - 1]);
            Assert.Equal(archive, File.ReadAllBytes(updater.GetUpdateArchiveLocation()));
        }

        [Fact]
        public void MissingArchiveRaisesDownloadError()
        {
            Manifest("99.0.0.0");
            // update.zip is not served, so the download ends in one error event whose text holds
            // the 404, and no archive file is left behind.
            updater.Download();
            Assert.Contains("404", Assert.Single(Wait()));
            Assert.False(File.Exists(updater.GetUpdateArchiveLocation()));
        }

        [Fact]
        public void CheckAgainstWrongUrlRaisesDownloadError()
        {
            // No manifest is registered, so the check gets a 404 and reports an error instead of a
            // checked event.
            updater.CheckForUpdatesAsync();
            Assert.StartsWith("error ", Assert.Single(Wait()));
        }

        [Fact]
        public void SelfUpdateWaitsForTheProgramThenUpdatesARunningServiceAndLogs()
        {
            var machine = Path.Combine(Environment.GetEnvironmentVariable("TELTATIA_MACHINE_DIR"), "services");
            // The test starts from an empty services folder holding instance MSOLAP$UPD and its
            // running service, whose program file contains old.
            if (Directory.Exists(machine))
                Directory.Delete(machine, true);
            Directory.CreateDirectory(machine);
            File.WriteAllLines(Path.Combine(machine, "MSOLAP$UPD"), new[] { "State=Running" });
            var item = new ServiceItem { ASServerFullName = Environment.MachineName + @"\UPD" };
            File.WriteAllLines(Path.Combine(machine, item.ServiceName), new[] { "PathName=" + item.ServicePath, "State=Running" });
            Directory.CreateDirectory(item.ServiceFolder);
            File.WriteAllText(item.ServicePath, "old");
            var log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            // RunSelfUpdate installs its own file listener for the log. In finally, that listener
            // is removed from the global Trace listeners and the old one is put back.
            var oldListener = MainForm.fileTraceListener;
            // The old program is not this process's child, as in a real update.
            var shell = Process.Start(new ProcessStartInfo("sh", "-c 'sleep 2 > /dev/null & echo $!'") { RedirectStandardOutput = true, UseShellExecute = false });
            var program = Process.GetProcessById(int.Parse(shell.StandardOutput.ReadLine()));
            try
            {
                MainForm.RunSelfUpdate(new[] { "/ui:no", "/action:selfupdate", "/waitfor:" + program.Id, "/logfile:" + log });
            }
            finally
            {
                Trace.Listeners.Remove(MainForm.fileTraceListener);
                MainForm.fileTraceListener = oldListener;
            }

            // RunSelfUpdate returns only after the awaited process has exited, the service program
            // matches the copy in InstallFolder, and the service is running again.
            Assert.True(program.HasExited);
            Assert.Equal(File.ReadAllBytes(Path.Combine(MainForm.InstallFolder, "ASDataCollectionService.exe")), File.ReadAllBytes(item.ServicePath));
            Assert.Contains("State=Running", File.ReadAllLines(Path.Combine(machine, item.ServiceName)));
            Assert.Contains("SelfUpdate: Finished.", File.ReadAllText(log));
            File.Delete(log);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DirectoryCopyCopiesSubfoldersOnlyWhenAsked(bool recursive)
        {
            // A temporary root holds src with a.txt and sub/b.txt, and dst with an older a.txt.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var src = Path.Combine(root, "src");
            var dst = Path.Combine(root, "dst");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "new");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            Directory.CreateDirectory(dst);
            File.WriteAllText(Path.Combine(dst, "a.txt"), "old");
            try
            {
                // The existing a.txt is overwritten, and sub/b.txt appears only when recursive is
                // true.
                MainForm.DirectoryCopy(src, dst, recursive);
                Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "a.txt")));
                Assert.Equal(recursive, File.Exists(Path.Combine(dst, "sub", "b.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
