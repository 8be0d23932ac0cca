/*
 * Checks an XML manifest over HTTP for a version newer than this assembly's and downloads the
 * archive it names to a fixed file in the temp folder. Both public operations run on the thread
 * pool through Run, which turns any exception into UpdateDownloadError, so callers learn every
 * result only from the events. ReadManifest stores what it reads in _updateManifest, and Download
 * reuses it, so a check followed by a download fetches the manifest once. The manifest URL is
 * taken from the delegate again on each request.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace TeltaTia.BitsUpdate
{
    /// <summary>
    /// Update manifest: the newest version and the archive (relative to the manifest's URL) that holds it.
    /// </summary>
    public class UpdateManifest
    {
        public string Version;
        public string Archive;
    }

    /// <summary>
    /// Checks an XML update manifest over HTTP and downloads the archive it names. Events are raised
    /// on a worker thread; any failure of a check or download ends in UpdateDownloadError.
    /// </summary>
    public class BitsUpdater
    {
        /// <summary>
        /// Invoked on every request rather than once, so a changed URL is picked up; the archive
        /// path is also resolved against it.
        /// </summary>
        private readonly Func<string> _manifestUrl;
        public UpdateManifest _updateManifest;

        public event EventHandler<UpdateCheckedEventArgs> UpdateChecked;
        public event EventHandler<UpdateDownloadedEventArgs> UpdateDownloaded;
        public event EventHandler<UpdateErrorEventArgs> UpdateDownloadError;
        public event EventHandler<UpdateProgressEventArgs> UpdateDownloadProgressChanged;

        public BitsUpdater(Func<string> manifestUrl)
        {
            _manifestUrl = manifestUrl;
        }

        public void CheckForUpdatesAsync()
        {
            Run(() =>
            {
                var available = new Version(ReadManifest().Version) > typeof(BitsUpdater).Assembly.GetName().Version;
                UpdateChecked?.Invoke(this, new UpdateCheckedEventArgs { UpdatesAvailable = available });
            });
        }

        public void Download()
        {
            Run(() =>
            {
                // Uses the manifest from an earlier check if there is one; otherwise it fetches it
                // now.
                var manifest = _updateManifest ?? ReadManifest();
                // Relative resolution follows URI rules, so a plain archive name replaces the last
                // path segment of the manifest URL.
                var uri = new Uri(new Uri(_manifestUrl()), manifest.Archive);
                var file = GetUpdateArchiveLocation();
                try
                {
                    using (var response = WebRequest.Create(uri).GetResponse())
                    using (var input = response.GetResponseStream())
                    using (var output = File.Create(file))
                    {
                        var buffer = new byte[65536];
                        // ContentLength is -1 when the server sends no length; progress events are
                        // then skipped, and only UpdateDownloaded marks the end.
                        long total = response.ContentLength, done = 0;
                        int n;
                        while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, n);
                            done += n;
                            if (total > 0)
                                UpdateDownloadProgressChanged?.Invoke(this, new UpdateProgressEventArgs { BytesTransferred = done, BytesTotal = total });
                        }
                    }
                }
                catch
                {
                    // Removes the partial file so that a failed download leaves no archive behind;
                    // the rethrow lets Run report the error.
                    File.Delete(file);
                    throw;
                }
                // Raised only after the streams are disposed, so the file is closed by the time
                // handlers open it.
                UpdateDownloaded?.Invoke(this, new UpdateDownloadedEventArgs());
            });
        }

        public string GetUpdateArchiveLocation()
        {
            return Path.Combine(Path.GetTempPath(), "ASDataCollectionServiceAdmin.update.zip");
        }

        private UpdateManifest ReadManifest()
        {
            var doc = new XmlDocument();
            using (var response = WebRequest.Create(_manifestUrl()).GetResponse())
            using (var stream = response.GetResponseStream())
                doc.Load(stream);
            _updateManifest = new UpdateManifest
            {
                Version = doc.SelectSingleNode("/UpdateManifest/Version").InnerText.Trim(),
                Archive = doc.SelectSingleNode("/UpdateManifest/Archive").InnerText.Trim(),
            };
            return _updateManifest;
        }

        private void Run(Action action)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Handlers get only the message, not the exception. They run on the pool
                    // thread, so UI code must marshal, for example through ControlHelper.
                    UpdateDownloadError?.Invoke(this, new UpdateErrorEventArgs { Description = ex.Message });
                }
            });
        }
    }
}
