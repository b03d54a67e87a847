/*
 * Passes each sync operation straight to the injected ISQLLiteHelper: pulling and pushing the
 * named data sets, storing and reading sync settings, and checking internet access. It holds no
 * state or logic of its own, so empty lists, failures and progress reporting are handled entirely
 * by the helper.
 */
using Acr.UserDialogs;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    class SyncService : ISyncService
    {
        private readonly ISQLLiteHelper _helper;

        public SyncService(ISQLLiteHelper hepler)
        {
            _helper = hepler;
        }

        public async Task<ResponceModel> PullRequest(List<string> page,IProgressDialog dialog)
        {
            return await _helper.PullDataFromServer(page, dialog);
        }
        public async Task<ResponceModel> PushRequest(List<string> page)
        {
            return await _helper.PushDataToServer(page);
        }

        public void InsertSynSetting()
        {
            _helper.InsertSetting();
        }

        public SyncSetting GetSetting()
        {
            return _helper.FetchSettings();
        }

        public async Task<bool> IsConnected()
        {
            return await _helper.IsInternetConnectedAsync();
        }
    }
}
