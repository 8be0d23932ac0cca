/*
 * Event payloads for BitsUpdater: the check result, download completion, an error message, and
 * byte counts for progress, where BytesTotal is the length the server reported.
 */
using System;

namespace TeltaTia.BitsUpdate
{
    public class UpdateCheckedEventArgs : EventArgs
    {
        public bool UpdatesAvailable { get; set; }
    }

    public class UpdateDownloadedEventArgs : EventArgs
    {
    }

    public class UpdateErrorEventArgs : EventArgs
    {
        public string Description { get; set; }
    }

    public class UpdateProgressEventArgs : EventArgs
    {
        public long BytesTransferred { get; set; }
        public long BytesTotal { get; set; }
    }
}
