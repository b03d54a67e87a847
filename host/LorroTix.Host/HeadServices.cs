// The services a phone head registers in DependencyService, done on this machine: the SQLite file,
// saving and sending files, downloads and the app version.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLite;

namespace LorroTix.Host
{
    /// <summary>
    /// Opens the SQLite file lazily: the path is only stored until the first GetConnection call.
    /// </summary>
    public class SQLConnection : ISQLConnection
    {
        readonly string path;
        SQLiteConnection connection;

        public SQLConnection(string path) => this.path = path;

        /// <summary>
        /// The first call creates the connection and keeps it in connection; each later call
        /// returns that same object, so all callers share one connection.
        /// </summary>
        public SQLiteConnection GetConnection() => connection ?? (connection = new SQLiteConnection(path));
    }

    /// <summary>Files the app saves or sends are written to the output folder; their paths are printed.</summary>
    public class FileSave : ISave
    {
        readonly string folder;

        public FileSave(string folder) => this.folder = folder;

        /// <summary>
        /// The full path of the last file written by Save, Send or SendPaymentReminder; it is null
        /// until the first write.
        /// </summary>
        public string LastPath { get; private set; }

        public void Save(string fileName, string contentType, MemoryStream stream) => Write("saved", fileName, stream);

        public void Send(string fileName, string contentType, MemoryStream stream) => Write("sent", fileName, stream);

        public void SendPaymentReminder(string fileName, string contentType, MemoryStream stream, string subject, string message)
        {
            Write("sent", fileName, stream);
            // The subject and message go only to the console; the file holds just the stream.
            Console.WriteLine(subject + ": " + message);
        }

        /// <summary>The subject and message last shared.</summary>
        public string LastShared { get; private set; }

        public void OnShareFreeCredit(string contentType, string subject, string message)
        {
            LastShared = subject + " " + message;
            Console.WriteLine("shared: " + LastShared);
        }

        /// <summary>
        /// The file name is joined to the output folder, so a file of the same name is overwritten.
        /// ToArray writes the whole stream whatever its Position.
        /// </summary>
        void Write(string what, string fileName, MemoryStream stream)
        {
            LastPath = Path.Combine(folder, fileName);
            File.WriteAllBytes(LastPath, stream.ToArray());
            Console.WriteLine(what + ": " + LastPath);
        }
    }

    public class FileDownloader : IDownloader
    {
        /// <summary>
        /// One HttpClient is shared by every FileDownloader.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly string folder;

        public FileDownloader(string folder) => this.folder = folder;

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        /// <summary>
        /// The caller gets control back at the first await; the outcome comes only through
        /// OnFileDownloaded. A non-2xx status throws in EnsureSuccessStatusCode and so reports
        /// false, like any other exception.
        /// </summary>
        public async void DownloadFile(string url, string fileName, string token)
        {
            bool done;
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var response = await http.SendAsync(request);
                response.EnsureSuccessStatusCode();
                var path = Path.Combine(folder, fileName);
                File.WriteAllBytes(path, await response.Content.ReadAsByteArrayAsync());
                Console.WriteLine("downloaded: " + path);
                done = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("download failed: " + e.Message);
                done = false;
            }
            // Raised after the try/catch, so it fires once for each call, whichever branch set
            // done.
            OnFileDownloaded?.Invoke(this, new DownloadEventArgs(done));
        }
    }

    public class AppVersion : IAppVersion
    {
        public string GetVersion() => typeof(App).Assembly.GetName().Version.ToString(3);
    }
}
