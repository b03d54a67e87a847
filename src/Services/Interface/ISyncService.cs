/*
 * Declares sync operations. Pull and push take lists of strings and return ResponceModel from the
 * SQLite layer rather than ResponseModel. Only the pull takes an IProgressDialog. The setting
 * members and IsConnected round it out.
 */
using Acr.UserDialogs;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ISyncService
    {
        Task<ResponceModel> PullRequest(List<string> page,IProgressDialog dialog);
        Task<ResponceModel> PushRequest(List<string> page);
        /// <summary>
        /// InsertSynSetting and GetSetting are synchronous, unlike the pull, push and connection
        /// check.
        /// </summary>
        void InsertSynSetting();
        SyncSetting GetSetting();
        Task<bool> IsConnected();
    }
}
