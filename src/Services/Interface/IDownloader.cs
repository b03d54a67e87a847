/*
 * Starts a download through a void call, so the only result this interface exposes arrives through
 * the OnFileDownloaded event.
 */
using System;

namespace LorroTix.Services.Interface
{

    public interface IDownloader
    {
        void DownloadFile(string url, string fileName, string token);

        /// <summary>
        /// Subscribe before calling DownloadFile, so that an event raised during the call is not
        /// missed.
        /// </summary>
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
