/*
 * Declares the sync contract: connectivity flags, schema setup on a given SQLite connection, pull
 * and push of named model lists that report through ResponceModel, and reading and writing the
 * stored SyncSetting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using SQLite;

namespace LorroTix.SQLLIteDB
{
    public interface ISQLLiteHelper
    {
        bool IsConnected { get; set; }
        bool IsReachable { get; set; }
        void InsertorReplaceSchema(SQLiteConnection db);
        Task<bool> IsInternetConnectedAsync();
        /// <summary>
        /// dialog is an Acr.UserDialogs progress overlay such as DialogService.Loading returns, and
        /// branchOnly defaults to false.
        /// </summary>
        Task Synchronization(List<string> model, Enumerations.Sync syncStatus, IProgressDialog dialog, bool branchOnly = false);
        Task<ResponceModel> PullDataFromServer(List<string> model, IProgressDialog dialog);
        Task<ResponceModel> PullBranchSpecificDataFromServer(List<string> model, bool branchChanged = false);
        Task<ResponceModel> PushDataToServer(List<string> model);
        Entity.SyncSetting FetchSettings();
        bool IsSyncExecutedOnStartUp();
        void InsertSetting();
        void UpdateSetting(Entity.SyncSetting model);
        Task ResetSetting();
    }
}
