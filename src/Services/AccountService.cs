/*
 * Supplies chart-of-accounts data from two sources: a remote account API and a local SQLite copy.
 * Remote lookups build a request with the active company and branch from settings. Each one
 * records its cancellation source in the endpoint's running-task table, then lets the generic
 * repository await the request and wrap the result in a ResponseModel. Local lookups read the
 * SQLite Account table and the branch cash and bank link tables, filter by company, currency, type
 * and group, and map each entity to the Account model. Pull and PullBranchAccounts fill that local
 * copy from the server, so the local queries only see what an earlier pull stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using Xamarin.Forms;
using Account = LorroTix.Models.Account;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    /// <summary>
    /// Implements IAccountService; every public read returns a ResponseModel whose ModelList or
    /// model carries Account data, whether it came from the server or from the local database.
    /// </summary>
    class AccountService : IAccountService
    {
        /// <summary>
        /// Turns a pending request task into a ResponseModel through GetAsync, GetAsyncList or
        /// PostAsync; this class never hands it the local database.
        /// </summary>
        readonly IGenericRepository _genericRepository;

        /// <summary>
        /// Supplies the scope for every query: ActiveCompanySetting and BranchIdSetting go to the
        /// server, while CompanyIdSetting, BranchIdSetting and CurrencyIdSetting filter and stamp
        /// local rows.
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Wraps the account API; every remote call in this class goes through its
        /// RemoteRequestAsync and registers a token source in its runningTasks.
        /// </summary>
        readonly ApiManager<IAccountEndPoint> _accountEndPoint;

        /// <summary>
        /// Static, so all instances share it; each constructor call reassigns it with a connection
        /// from the platform's ISQLConnection service, and the most recently built instance decides
        /// which connection every instance uses.
        /// </summary>
        static SQLite.SQLiteConnection _db;

        /// <summary>
        /// The two dependencies are stored as given, while the database connection is fetched
        /// through the Xamarin.Forms DependencyService rather than passed in.
        /// </summary>
        public AccountService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            _accountEndPoint = new ApiManager<IAccountEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Fetches one account from the server by id and uses GetAsync, the single-item path, where
        /// the other remote reads use GetAsyncList.
        /// </summary>
        public async Task<ResponseModel<Account>> GetAccountById(int accountId)
        {
            // A fresh source per request, so each call has its own token and its own entry in
            // runningTasks.
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().GetAccountById(
				_settingsService.ActiveCompanySetting,
				_settingsService.BranchIdSetting,
				accountId, source.Token
            ));
            // The source is stored under the task's id before awaiting, so it is reachable while
            // the request is still in flight.
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<Account>(task);
        }

        /// <summary>
        /// Marked async but contains no await, so it runs synchronously on the caller's thread and
        /// returns an already completed task; the same holds for every local-database read below.
        /// </summary>
        public async Task<ResponseModel<Account>> GetBankParentAccounts()
        {
            // Reads the whole Account table into memory; the company, type and group filtering
            // then runs in LINQ to Objects, not in SQL.
            var list = _db.Table<SQLLIteDB.Entity.Account>().ToList();
            // Keeps rows of the settings company with AccountTypeId 112 whose AccountGroupName is
            // Control or Type. Currency, active state and branch links are not checked, so
            // inactive accounts and accounts in other currencies are included.
            return new ResponseModel<Account>
            {
                ModelList = list.FindAll(x => x.CompanyId == _settingsService.CompanyIdSetting && x.AccountTypeId == 112 &&
                                                   (x.AccountGroupName == AccountGroups.Control ||
                                                    x.AccountGroupName == AccountGroups.Type)).Select(x => new Account
                                                    {
                                                        Name = x.Name,
                                                        Id = x.Id,
                                                        IsActive = x.IsActive,
                                                        Code = x.Code,
                                                        Description = x.Description,
                                                        AccountTypeId = x.AccountTypeId,
                                                        IncludeHomeCurrency = x.IncludeHomeCurrency,
                                                        AccountClass = (AccountClasses)x.AccountClass,
                                                        AccountGroupName = x.AccountGroupName,
                                                        AccountGroup = x.AccountGroup,
                                                        SystemAccount = x.SystemAccount,
                                                        Order = x.Order,
                                                        CurrencyId = x.CurrencyId
                                                    }).ToList()
            };
        }

        /// <summary>
        /// Unlike GetCashAccounts and GetBankAccounts, this combined list does not test IsActive,
        /// so inactive accounts linked to the branch are returned too.
        /// </summary>
        public async Task<ResponseModel<Account>> GetCashBankAccounts()
        {
            // Typed int? so that Contains accepts the nullable AccountTypeId; an account whose
            // type is null never matches.
            var accountTypes = new int?[] { 111, 112 };
            // Account ids that BranchCashAccount links to the active branch.
            var cashAccountIds = _db.Table<BranchCashAccount>().Where(x => x.BranchId == _settingsService.BranchIdSetting).Select(x => x.AccountId);
            // Account ids that BranchBankAccount links to the active branch.
            var bankAccountIds = _db.Table<BranchBankAccount>().Where(x => x.BranchId == _settingsService.BranchIdSetting).Select(x => x.AccountId);
            // An account linked as both cash and bank appears twice in this sequence, which does
            // not change the Contains test below, so it is still returned once.
            var accountIds = cashAccountIds.Concat(bankAccountIds);

            // An account must pass every test: linked to the branch, settings company, group name
            // Transactional, settings currency, type 111 or 112, and IncludeHomeCurrency false.
            // For example, a type 112 account linked to the branch but with IncludeHomeCurrency
            // true is dropped.
            var list = _db.Table<SQLLIteDB.Entity.Account>().Where(x => accountIds.Contains(x.Id) &&
                   x.CompanyId == _settingsService.CompanyIdSetting &&
                   x.AccountGroupName == AccountGroups.Transactional &&
                   x.CurrencyId == _settingsService.CurrencyIdSetting &&
                   accountTypes.Contains(x.AccountTypeId) &&
                   x.IncludeHomeCurrency == false).ToList();

            // Copies each entity field by field; AccountClass is stored as an int and cast back to
            // AccountClasses.
            return new ResponseModel<Account>()
            {
                ModelList = list.Select(x => new Account
                {
                    Name = x.Name,
                    Id = x.Id,
                    IsActive = x.IsActive,
                    Code = x.Code,
                    Description = x.Description,
                    AccountTypeId = x.AccountTypeId,
                    IncludeHomeCurrency = x.IncludeHomeCurrency,
                    AccountClass = (AccountClasses)x.AccountClass,
                    AccountGroupName = x.AccountGroupName,
                    AccountGroup = x.AccountGroup,
                    SystemAccount = x.SystemAccount,
                    Order = x.Order,
                    CurrencyId = x.CurrencyId
                }).ToList()
            };
        }
        /// <summary>
        /// Cash list for the active branch, taking only ids from BranchCashAccount, AccountTypeId
        /// 111 and rows with IsActive true.
        /// </summary>
        public async Task<ResponseModel<Account>> GetCashAccounts()
        {
            var accountIds = _db.Table<BranchCashAccount>().Where(x => x.BranchId == _settingsService.BranchIdSetting).Select(x => x.AccountId);

            // Same tests as the combined cash-and-bank list, except that the type is fixed to 111
            // and IsActive must be true.
            var l = _db.Table<SQLLIteDB.Entity.Account>().Where(x => accountIds.Contains(x.Id) &&
                   x.CompanyId == _settingsService.CompanyIdSetting &&
                   x.AccountGroupName == AccountGroups.Transactional &&
                   x.CurrencyId == _settingsService.CurrencyIdSetting &&
                   x.AccountTypeId == 111 &&
                   x.IsActive == true &&
                   x.IncludeHomeCurrency == false).ToList();

            return new ResponseModel<Account>()
            {
                ModelList = l.Select(x => new Account
                {
                    Name = x.Name,
                    Id = x.Id,
                    IsActive = x.IsActive,
                    Code = x.Code,
                    Description = x.Description,
                    AccountTypeId = x.AccountTypeId,
                    IncludeHomeCurrency = x.IncludeHomeCurrency,
                    AccountClass = (AccountClasses)x.AccountClass,
                    AccountGroupName = x.AccountGroupName,
                    AccountGroup = x.AccountGroup,
                    SystemAccount = x.SystemAccount,
                    Order = x.Order,
                    CurrencyId = x.CurrencyId
                }).ToList()
            };
        }

        /// <summary>
        /// Bank counterpart of GetCashAccounts: it reads BranchBankAccount and requires
        /// AccountTypeId 112.
        /// </summary>
        public async Task<ResponseModel<Account>> GetBankAccounts()
        {
            var accountIds = _db.Table<BranchBankAccount>().Where(x => x.BranchId == _settingsService.BranchIdSetting).Select(x => x.AccountId);

            // An account linked in BranchBankAccount but typed 111 fails the type test here, so it
            // appears in neither this list nor the cash list unless BranchCashAccount also links
            // it.
            var l = _db.Table<SQLLIteDB.Entity.Account>().Where(x => accountIds.Contains(x.Id) &&
                    x.CompanyId == _settingsService.CompanyIdSetting &&
                    x.AccountGroupName == AccountGroups.Transactional &&
                    x.CurrencyId == _settingsService.CurrencyIdSetting &&
                    x.AccountTypeId == 112 &&
                    x.IsActive == true &&
                    x.IncludeHomeCurrency == false).ToList();

            return new ResponseModel<Account>()
            {
                ModelList = l.Select(x => new Account
                {
                    Name = x.Name,
                    Id = x.Id,
                    IsActive = x.IsActive,
                    Code = x.Code,
                    Description = x.Description,
                    AccountTypeId = x.AccountTypeId,
                    IncludeHomeCurrency = x.IncludeHomeCurrency,
                    AccountClass = (AccountClasses)x.AccountClass,
                    AccountGroupName = x.AccountGroupName,
                    AccountGroup = x.AccountGroup,
                    SystemAccount = x.SystemAccount,
                    Order = x.Order,
                    CurrencyId = x.CurrencyId
                }).ToList()
            };
        }

        /// <summary>
        /// Asks the server for transactional accounts of type 113 in the settings currency; the two
        /// true flags are passed through unchanged.
        /// </summary>
        public async Task<ResponseModel<Account>> GetInventoryAccounts()
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().GetTransactionalAccountsByType(
                _settingsService.ActiveCompanySetting,
                _settingsService.BranchIdSetting,
                _settingsService.CurrencyIdSetting,
                true,
                true,
                113, source.Token
            ));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// Server list of transactional accounts in the Expenses class for the active company and
        /// branch.
        /// </summary>
        public async Task<ResponseModel<Account>> GetAllExpenseAccounts()
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().GetTransactionalAccountsByClass(
                _settingsService.ActiveCompanySetting,
                _settingsService.BranchIdSetting,
                AccountClasses.Expenses,
                true, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// Same endpoint call as GetAllExpenseAccounts, but with AccountClasses.Revenue.
        /// </summary>
        public async Task<ResponseModel<Account>> GetAllSalesAccounts()
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().GetTransactionalAccountsByClass(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, AccountClasses.Revenue, true, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// The only server read whose filters come from the caller: currencyId and isActive may be
        /// null and are forwarded unchanged, alongside includeHomeCurrency.
        /// </summary>
        public async Task<ResponseModel<Account>> GetDefaultAccounts(int? currencyId, bool includeHomeCurrency, bool? isActive)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().GetDefaultAccounts(
                      _settingsService.ActiveCompanySetting,
                      _settingsService.BranchIdSetting,
                      currencyId, includeHomeCurrency, isActive, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// Local list for tax setup with these tests: settings company, type 110, 401 or 303,
        /// settings currency, IncludeHomeCurrency false, and a SystemAccount that is neither
        /// AccountsPayable nor AccountsReceivable.
        /// </summary>
        public async Task<ResponseModel<Account>> GetAccountsForTaxes()
        {
            // The whole table is loaded first, as in GetBankParentAccounts, and filtered in
            // memory.
            var list = _db.Table<SQLLIteDB.Entity.Account>().ToList();
            return new ResponseModel<Account>
            {
                ModelList = list.FindAll(x => x.CompanyId == _settingsService.CompanyIdSetting &&
                                                   (x.AccountTypeId == 110 || x.AccountTypeId == 401 ||
                                                   x.AccountTypeId == 303) &&
                                                   x.CurrencyId == _settingsService.CurrencyIdSetting && !x.IncludeHomeCurrency &&
                                                   x.SystemAccount != SystemAccounts.AccountsPayable &&
                                                   x.SystemAccount != SystemAccounts.AccountsReceivable).Select(x => new Account
                                                    {
                                                        Name = x.Name,
                                                        Id = x.Id,
                                                        IsActive = x.IsActive,
                                                        Code = x.Code,
                                                        Description = x.Description,
                                                        AccountTypeId = x.AccountTypeId,
                                                        IncludeHomeCurrency = x.IncludeHomeCurrency,
                                                        AccountClass = (AccountClasses)x.AccountClass,
                                                        AccountGroupName = x.AccountGroupName,
                                                        AccountGroup = x.AccountGroup,
                                                        SystemAccount = x.SystemAccount,
                                                        Order = x.Order,
                                                        CurrencyId = x.CurrencyId
                                                    }).ToList()
            };
        }

        /// <summary>
        /// Same tests as GetAccountsForTaxes without the two SystemAccount exclusions, so payable
        /// and receivable system accounts stay in this list.
        /// </summary>
        public async Task<ResponseModel<Account>> GetAccountsForAdjustmentTypes()
        {
            var list = _db.Table<SQLLIteDB.Entity.Account>().ToList();
            return new ResponseModel<Account>
            {
                ModelList = list.FindAll(x => x.CompanyId == _settingsService.CompanyIdSetting &&
                                                   (x.AccountTypeId == 110 || x.AccountTypeId == 401 ||
                                                   x.AccountTypeId == 303) &&
                                                   x.CurrencyId == _settingsService.CurrencyIdSetting &&
                                                   !x.IncludeHomeCurrency).Select(x => new Account
                                                   {
                                                       Name = x.Name,
                                                       Id = x.Id,
                                                       IsActive = x.IsActive,
                                                       Code = x.Code,
                                                       Description = x.Description,
                                                       AccountTypeId = x.AccountTypeId,
                                                       IncludeHomeCurrency = x.IncludeHomeCurrency,
                                                       AccountClass = (AccountClasses)x.AccountClass,
                                                       AccountGroupName = x.AccountGroupName,
                                                       AccountGroup = x.AccountGroup,
                                                       SystemAccount = x.SystemAccount,
                                                       Order = x.Order,
                                                       CurrencyId = x.CurrencyId
                                                   }).ToList()
            };
        }

        /// <summary>
        /// No currency or type test: returns every Transactional account of the settings company
        /// that does not include home currency, active or not.
        /// </summary>
        public async Task<ResponseModel<Account>> GetAllTransactionAccounts()
        {
            var list = _db.Table<SQLLIteDB.Entity.Account>().ToList();
            // Tests the integer AccountGroup against the Transactional value, where the other
            // queries test AccountGroupName. Pull writes both columns from the same server value,
            // so they agree on synced rows.
            return new ResponseModel<Account>
            {
                ModelList = list.FindAll(x => x.AccountGroup == (int)AccountGroups.Transactional && !x.IncludeHomeCurrency).Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new Account
                {
                    Name = x.Name,
                    Id = x.Id,
                    IsActive = x.IsActive,
                    Code = x.Code,
                    Description = x.Description,
                    AccountTypeId = x.AccountTypeId,
                    IncludeHomeCurrency = x.IncludeHomeCurrency,
                    AccountClass = (AccountClasses)x.AccountClass,
                    AccountGroupName = x.AccountGroupName,
                    AccountGroup = x.AccountGroup,
                    SystemAccount = x.SystemAccount,
                    Order = x.Order,
                    CurrencyId = x.CurrencyId
                }).ToList()
            };
        }

        public async Task<ResponseModel<Account>> GetExpenseAndSalesAccounts()
        {
            // Raw class values compared directly with the int AccountClass column.
            int[] accountClasses = { 300, 500 };
            // The company test runs in the SQLite query, so only that company's rows are loaded;
            // the FindAll below repeats it and adds the class, home-currency and group tests.
            var lst = _db.Table<SQLLIteDB.Entity.Account>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).ToList();
            return new ResponseModel<Account>
            {
                ModelList =
                    lst.FindAll(x => accountClasses.Contains(x.AccountClass) && !x.IncludeHomeCurrency && x.AccountGroupName == AccountGroups.Transactional && x.CompanyId == _settingsService.CompanyIdSetting)
                        .Select(
                            x =>
                                new Account
                                {
                                    Name = x.Name,
                                    Id = x.Id,
                                    IsActive = x.IsActive,
                                    Code = x.Code,
                                    Description = x.Description,
                                    AccountTypeId = x.AccountTypeId,
                                    IncludeHomeCurrency = x.IncludeHomeCurrency,
                                    AccountClass = (AccountClasses)x.AccountClass,
                                    AccountGroupName = x.AccountGroupName,
                                    AccountGroup = x.AccountGroup,
                                    SystemAccount = x.SystemAccount,
                                    Order = x.Order,
                                    CurrencyId = x.CurrencyId
                                }).ToList()
            };
        }

        /// <summary>
        /// Asks the server for accounts deleted since filter.Start and returns them as
        /// DeletedEntity items; nothing in this class applies them to the local database.
        /// </summary>
        public async Task<ResponseModel<DeletedEntity>> GetDeletedAccounts(FilterModel filter)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().Deleted(filter.Start,
                                                                                                 _settingsService.ActiveCompanySetting,
                                                                                                 _settingsService.BranchIdSetting, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<DeletedEntity>(task);
        }

        /// <summary>
        /// Private; fetches accounts changed since filter.Start, which is the change feed that Pull
        /// applies locally.
        /// </summary>
        async Task<ResponseModel<Account>> GetAccountsByDate(FilterModel filter)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(
                _accountEndPoint.api.GetApi().Updated(
                    filter.Start, _settingsService.ActiveCompanySetting,
                    _settingsService.BranchIdSetting, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// Private; server list of the active branch's cash accounts, used only to rebuild
        /// BranchCashAccount rows; its third argument is passed as null.
        /// </summary>
        async Task<ResponseModel<Account>> GetBranchCashAccountsApi()
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task =
                _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().
                GetCashAccounts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, null, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// Private bank counterpart; its list rebuilds BranchBankAccount rows.
        /// </summary>
        async Task<ResponseModel<Account>> GetBranchBankAccountsApi()
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task =
                _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().
                GetBankAccounts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, null, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Account>(task);
        }

        /// <summary>
        /// Syncs local data in three awaited steps: rebuild the branch cash links, rebuild the
        /// branch bank links, then insert or update Account rows changed since model.Start.
        /// Accounts the server does not return are left as they are, and no row is deleted from the
        /// Account table.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            // Without a last-modified date this is a full sync, so the link rows of every branch
            // and company are cleared, not only the active branch's.
            if (!model.HasLastModifiedDate)
            {
                _db.DeleteAll<BranchCashAccount>();
                _db.DeleteAll<BranchBankAccount>();
            }
            else
            {
                _db.Table<BranchCashAccount>().Delete(x => x.BranchId == _settingsService.BranchIdSetting);
                _db.Table<BranchBankAccount>().Delete(x => x.BranchId == _settingsService.BranchIdSetting);
            }

            // With a last-modified date only this branch's link rows are replaced by the server's
            // current lists.
            ResponseModel<Account> modelCash = await GetBranchCashAccountsApi();
            // The link rows were deleted before this request, so a null or empty list leaves the
            // branch with no cash links until the next pull.
            if (modelCash.ModelList != null && modelCash.ModelList.Count > 0)
            {
                // Each server account becomes a link row stamped with the local company and branch
                // settings; only the account id comes from the server.
                var branchCash = modelCash.ModelList.Select(item => new BranchCashAccount()
                {
                    CompanyId = _settingsService.CompanyIdSetting,
                    BranchId = _settingsService.BranchIdSetting,
                    AccountId = item.Id
                });
                // The true argument makes sqlite-net run all these inserts in one transaction.
                _db.InsertAll(branchCash.AsEnumerable(), true);
            }

            ResponseModel<Account> modelBank = await GetBranchBankAccountsApi();
            // Same rule as the cash list: an empty or null answer leaves this branch with no bank
            // links.
            if (modelBank.ModelList != null && modelBank.ModelList.Count > 0)
            {
                var branchBank = modelBank.ModelList.Select(item => new BranchBankAccount()
                {
                    CompanyId = _settingsService.CompanyIdSetting,
                    BranchId = _settingsService.BranchIdSetting,
                    AccountId = item.Id
                });
                _db.InsertAll(branchBank.AsEnumerable(), true);
            }

            // New rows collect here during the loop and are written in bulk after it.
            var insertList = new List<SQLLIteDB.Entity.Account>();

            // Existing rows, already changed in memory, collect here for one bulk update after the
            // loop.
            var updateList = new List<SQLLIteDB.Entity.Account>();

            ResponseModel<Account> model1 = await GetAccountsByDate(model);
            if (model1.ModelList != null && model1.ModelList.Count > 0)
            {
                foreach (var item in model1.ModelList)
                {
                    // One query per server item, matching on both id and settings company, so the
                    // same id stored under another company counts as new.
                    var itemModel = _db.Table<SQLLIteDB.Entity.Account>().FirstOrDefault(x =>
                        x.Id == item.Id && x.CompanyId == _settingsService.CompanyIdSetting);
                    // Example: the server returns ids 5 and 9 while only 5 exists locally, so 5
                    // goes to updateList and 9 to insertList. Inserts are written only after the
                    // loop, so an id listed twice and absent locally is added to insertList twice.
                    if (itemModel == null)
                    {
                        // AccountGroupName is derived by casting the server's integer
                        // AccountGroup, which keeps the two columns equal; IsSync true marks the
                        // row as taken from the server.
                        insertList.Add(new SQLLIteDB.Entity.Account
                        {
                            Name = item.Name,
                            Id = item.Id,
                            IsActive = item.IsActive,
                            Code = item.Code,
                            Description = item.Description,
                            AccountTypeId = item.AccountTypeId,
                            IncludeHomeCurrency = item.IncludeHomeCurrency,
                            AccountClass = (int)item.AccountClass,
                            AccountGroupName = (AccountGroups)item.AccountGroup,
                            AccountGroup = item.AccountGroup,
                            SystemAccount = item.SystemAccount,
                            Order = item.Order,
                            CurrencyId = item.CurrencyId,
                            CompanyId = _settingsService.CompanyIdSetting,
                            IsSync = true
                        });

                        continue;
                    }

                    // Overwrites every mapped field of the matched row with the server's values
                    // and stamps the settings company; the row keeps its Id because the match was
                    // made on it.
                    itemModel.Name = item.Name;
                    itemModel.Id = item.Id;
                    itemModel.IsActive = item.IsActive;
                    itemModel.Code = item.Code;
                    itemModel.Description = item.Description;
                    itemModel.AccountTypeId = item.AccountTypeId;
                    itemModel.IncludeHomeCurrency = item.IncludeHomeCurrency;
                    itemModel.AccountClass = (int)item.AccountClass;
                    itemModel.AccountGroupName = (AccountGroups)item.AccountGroup;
                    itemModel.AccountGroup = item.AccountGroup;
                    itemModel.SystemAccount = item.SystemAccount;
                    itemModel.Order = item.Order;
                    itemModel.CurrencyId = item.CurrencyId;
                    itemModel.IncludeHomeCurrency = item.IncludeHomeCurrency;
                    itemModel.IsActive = item.IsActive;
                    itemModel.CompanyId = _settingsService.CompanyIdSetting;
                    itemModel.IsSync = true;
                    updateList.Add(itemModel);
                }

                // These writes happen only when the server returned at least one changed account;
                // the link tables above are rewritten either way.
                if (insertList.Count > 0)
                {
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }

                if (updateList.Count > 0)
                {
                    // Runs all updates in one transaction, like the inserts above.
                    _db.UpdateAll(updateList.AsEnumerable(), true);
                }
            }

        }

        /// <summary>
        /// Rebuilds only the branch link tables. It always clears them for every branch first and
        /// then fills them for the active branch only, leaving Account rows alone.
        /// </summary>
        public async Task PullBranchAccounts()
        {
            _db.DeleteAll<BranchCashAccount>();
            _db.DeleteAll<BranchBankAccount>();

            // Awaited in sequence after the deletes, so a null or empty server list leaves that
            // link table empty.
            ResponseModel<Account> modelCash = await GetBranchCashAccountsApi();
            if (modelCash.ModelList != null && modelCash.ModelList.Count > 0)
            {
                var branchCash = modelCash.ModelList.Select(item => new BranchCashAccount()
                {
                    CompanyId = _settingsService.CompanyIdSetting,
                    BranchId = _settingsService.BranchIdSetting,
                    AccountId = item.Id
                });
                _db.InsertAll(branchCash.AsEnumerable(), true);
            }

            ResponseModel<Account> modelBank = await GetBranchBankAccountsApi();
            if (modelBank.ModelList != null && modelBank.ModelList.Count > 0)
            {
                var branchBank = modelBank.ModelList.Select(item => new BranchBankAccount()
                {
                    CompanyId = _settingsService.CompanyIdSetting,
                    BranchId = _settingsService.BranchIdSetting,
                    AccountId = item.Id
                });
                _db.InsertAll(branchBank.AsEnumerable(), true);
            }
        }

        /// <summary>
        /// Sends the new account to the server with the active company and branch, and asks
        /// PostAsync for ReturnType.Model. The local Account table is not changed here; it picks up
        /// the account on a later Pull.
        /// </summary>
        public async Task<ResponseModel<Account>> AddAccount(Account account)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().AddAccount(account, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.PostAsync<Account>(task, ReturnType.Model);
        }

        /// <summary>
        /// Sends the edited account and its Id through the endpoint's EditCustomer call. Like
        /// AddAccount, it leaves the local Account table untouched.
        /// </summary>
        public async Task<ResponseModel<Account>> EditAccount(Account account)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            var task = _accountEndPoint.RemoteRequestAsync(_accountEndPoint.api.GetApi().EditCustomer(account,
                account.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            _accountEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.PostAsync<Account>(task, ReturnType.Model);
        }
    }
}
