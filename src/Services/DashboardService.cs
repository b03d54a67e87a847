/*
 * Fetches dashboard figures from a remote endpoint, such as invoice KPIs, revenue and expense,
 * income, top products and customers, receivables aging, money in hand, profit and loss and
 * expenses, each scoped to the active company and branch. Every method follows one sequence:
 * create a cancellation source, build the endpoint call with its token, wrap it through the
 * ApiManager into a request task, register the source under that task's Id in runningTasks, then
 * await the generic repository, which turns the task into a ResponseModel list. The only state
 * shared between calls is the one ApiManager this service creates.
 */
using System;
using System.Threading.Tasks;
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Threading;
using System.Net.Http;
using LorroTix.Enumerations;

namespace LorroTix.Services
{
    public class DashboardService : IDashboardService
    {
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting, which are read afresh inside every
        /// method rather than captured here, so a change of company or branch applies to the next
        /// request without recreating this service.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created once per service instance; its runningTasks collection receives the cancellation
        /// source of every request started by the methods below, so all of them share this one
        /// registry.
        /// </summary>
        private readonly ApiManager<IDashboardEndPoint> DashboardEndPoint;

        public DashboardService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            DashboardEndPoint = new ApiManager<IDashboardEndPoint>();
        }

        public async Task<ResponseModel<SaleInvoiceKpiItem>> GetSaleInvoiceKpis()
        {
            // The token from this source goes into the endpoint call; the source is kept nowhere
            // else in this class, so runningTasks is the only handle for cancelling the request
            // from outside this method.
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            // The endpoint method runs while its result is being evaluated as the argument, before
            // RemoteRequestAsync itself runs; the task it returns is what gets registered and
            // awaited.
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetSaleInvoiceKpi(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            // Registration comes before the await so the source is reachable for the whole time
            // the request is in flight; moved after the await, it would be registered only once
            // the request had already finished.
            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<SaleInvoiceKpiItem>(requestTask);
        }
        /// <summary>
        /// The id argument is forwarded unchanged as the value after company and branch; GetIncome,
        /// GetTopProducts, GetTopCustomers, GetProfitAndLoss and GetExpenses pass their id the same
        /// way.
        /// </summary>
        public async Task<ResponseModel<RevenueAndExpenseItem>> GetRevenueAndExpense(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                 DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetRevenueAndExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<RevenueAndExpenseItem>(requestTask);
        }

        public async Task<ResponseModel<IncomeItem>> GetIncome(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetIncome(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<IncomeItem>(requestTask);
        }

        public async Task<ResponseModel<TopProductsItem>> GetTopProducts(int id)
        {
            // Unlike the other methods here, any exception thrown while starting, registering or
            // awaiting the request is caught and null is returned instead of a ResponseModel, so
            // callers must check for null; the other methods let exceptions reach the caller.
            try
            {
                CancellationTokenSource taskCancellation = new CancellationTokenSource();
                var requestTask = DashboardEndPoint.RemoteRequestAsync(
                    DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetTopProducts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

                DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
                return await _genericRepository.GetAsyncList<TopProductsItem>(requestTask);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Takes no id: only company and branch scope the aging figures requested here.
        /// </summary>
        public async Task<ResponseModel<AccountReceivableAgingItem>> GetAccountReceivableAging()
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetAccountReceivableAging(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<AccountReceivableAgingItem>(requestTask);
        }

        /// <summary>
        /// The AgingType value goes to the endpoint as is, with no check here, so any value of the
        /// enum, defined or not, is sent unchanged.
        /// </summary>
        public async Task<ResponseModel<AgedARColumnConfigItem>> GetAgedARColumnConfiguration(AgingType typeId)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetAgedARColumnConfig(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, typeId, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<AgedARColumnConfigItem>(requestTask);
        }

        public async Task<ResponseModel<TopCustomersItem>> GetTopCustomers(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetTopCustomers(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<TopCustomersItem>(requestTask);
        }

        /// <summary>
        /// Like GetSaleInvoiceKpis and GetAccountReceivableAging, this call carries no id, so
        /// company and branch are its only filters.
        /// </summary>
        public async Task<ResponseModel<MoneyInHandItem>> GetMoneyInHand()
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetMoneyInHand(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<MoneyInHandItem>(requestTask);
        }

        public async Task<ResponseModel<ProfitAndLossItem>> GetProfitAndLoss(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetProfitAndLoss(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<ProfitAndLossItem>(requestTask);
        }

        public async Task<ResponseModel<ExpensesItem>> GetExpenses(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DashboardEndPoint.RemoteRequestAsync(
                DashboardEndPoint.api.GetApi(Priority.UserInitiated).GetExpenses(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

            DashboardEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<ExpensesItem>(requestTask);
        }
    }
}
