using System;
using System.IO;

namespace LorroTix.Models
{
    /// <summary>
    /// Saves or shares a file (and shares text), supplied by each platform through DependencyService.
    /// </summary>
    public interface ISave
    {
        void Save(string fileName, string contentType, MemoryStream stream);

        void Send(string fileName, string contentType, MemoryStream stream);

        void SendPaymentReminder(string fileName, string contentType, MemoryStream stream, string subject, string message);

        void OnShareFreeCredit(string contentType, string subject, string message);
    }
}
