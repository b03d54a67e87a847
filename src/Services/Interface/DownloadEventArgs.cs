using System;

namespace LorroTix.Services.Interface
{
    /// <summary>
    /// Raised by IDownloader.OnFileDownloaded: whether the file was saved.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved { get; set; }

        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
