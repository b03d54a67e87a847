/*
 * Maps each view model type to a page type and drives Xamarin.Forms navigation from view model
 * types. The constructor fills the map once; each navigation call looks up the page type, creates
 * the page with its parameterless constructor, binds a view model resolved from AppContainer,
 * places the page in the current root, and only then awaits the view model's InitializeAsync with
 * the caller's parameter. Where the page goes depends on the target and on
 * Application.Current.MainPage: MainView and LoginView replace the root, and other pages go onto
 * the MainView detail stack or a _NavigationPage root. It also checks connectivity and reads the
 * published version string from the app store lookup service and from the Play Store page.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using LorroTix.Bootstrap;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Base;
using LorroTix.ViewModels.Reports;
using LorroTix.Views;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace LorroTix.Helper
{
	/// <summary>
	/// Keeps no per-navigation state besides the mapping table and the cached app store version.
	/// All page placement reads Application.Current.MainPage at call time, so the service acts on
	/// whatever root is current.
	/// </summary>
	public class NavigationService : INavigationService
	{
		/// <summary>
		/// Captured once when the service is created; IsInternetConnectedAsync reads its
		/// IsConnected value on each call.
		/// </summary>
		private readonly IConnectivity _connectivity = CrossConnectivity.Current;
		private readonly IAuthenticationService _authenticationService;
		private readonly ICompanyService _companyService;
		/// <summary>
		/// Maps view model type to page type. Filled only by CreatePageViewModelMappings in the
		/// constructor and read only by GetPageTypeForViewModel.
		/// </summary>
		private readonly Dictionary<Type, Type> _mappings;
		/// <summary>
		/// Last version read by GetAppStoreVersion. It is null until a lookup finds a result, and a
		/// later lookup that finds none leaves it unchanged.
		/// </summary>
		string appStoreAppVersion;

		public Xamarin.Forms.Application CurrentApplication
		{
			// Read each time instead of cached, so the methods below always act on the current
			// Application instance and its present MainPage.
			get { return Xamarin.Forms.Application.Current; }
		}

		public NavigationService(IAuthenticationService authenticationService,ICompanyService companyService)
		{
			_authenticationService = authenticationService;
			_companyService = companyService;
			_mappings = new Dictionary<Type, Type>();

			// Must run before any navigation. A view model type added twice makes Dictionary.Add
			// throw ArgumentException here, so the service cannot be constructed.
			CreatePageViewModelMappings();
		}

		public bool IsConnected { get; set; }
		/// <summary>
		/// Set by IsInternetConnectedAsync to the plugin's latest connectivity reading.
		/// </summary>
		public bool IsReachable { get; set; }

		public async Task<bool> IsInternetConnectedAsync()
		{

			// Completes synchronously: the result is the plugin's current IsConnected value, which
			// is also kept in IsReachable for callers that read the property later.
			IsReachable = _connectivity.IsConnected;
			if (!IsReachable)
			{
				return false;
			}
			return true;

		}

		/// <summary>
		/// Runs synchronously on the caller's thread and takes the version from the JSON answer of
		/// the app store lookup service.
		/// </summary>
		public string GetAppStoreVersion()
		{
			// Fetch App store Version
			string appStoreURL = "http://itunes.apple.com/lookup?bundleId=com.belvato.dorlefens";
			using (WebClient objClient = new WebClient())
			{
				// Blocks until the whole response has arrived; network failures surface as
				// WebException from WebClient.
				var json = objClient.DownloadString(string.Format(appStoreURL));

				// Json.NET deserializes nested values into JToken objects, so the results array
				// stays a JArray inside this dictionary. The resultCount indexer throws
				// KeyNotFoundException if the response has no such key.
				var iTunesInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
				if (iTunesInfo != null && iTunesInfo.Count() >= 1 && iTunesInfo["resultCount"] != null && Convert.ToInt32(iTunesInfo["resultCount"].ToString()) > 0)
				{
					// ToString on the JArray gives its JSON text, which is parsed again into a
					// list whose elements are again JTokens.
					var results = JsonConvert.DeserializeObject<List<object>>(iTunesInfo["results"].ToString());
					if (results != null && results.Count() > 0)
					{
						// Only the first result is read. Its version string is stored, or an empty
						// string when that entry has no version key.
						var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(results[0].ToString());
						appStoreAppVersion = result.ContainsKey("version") ? result["version"].ToString() : string.Empty;
					}
				}
			}

			// Returns the cached field, so when resultCount is 0 the caller gets the value from an
			// earlier successful call, or null.
			return appStoreAppVersion;
		}

		/// <summary>
		/// Reads the store's HTML page rather than a structured API, so the result depends on the
		/// page markup matching the pattern below.
		/// </summary>
		public string GetPlayStoreVersion()
		{
			// retrieve the play store data from google play page
			string app_url = "https://play.google.com/store/apps/details?id=com.belvato.invoicing&hl=en";
			using (WebClient wc = new WebClient())
			{
				using (Stream stream = wc.OpenRead(app_url))
				{
					// The page is read whole as UTF-8 text and scanned as a string; no HTML
					// parsing is done.
					var objReader = new StreamReader(stream, System.Text.Encoding.UTF8);
					string google_version = objReader.ReadToEnd();
					// The lookbehind and lookahead keep only the text between a specific span
					// marker and the closing span tag. The middle allows one to three digits, a
					// dot, one to three digits, an optional dot and up to three digits, so 2.10.3
					// and 1.4 both match, while a value containing letters does not.
					Regex r = new Regex(@"(?<=""htlgb"">)(\d{1,3}\.\d{1,3}\.{0,1}\d{0,3})(?=<\/span>)", RegexOptions.Compiled);
					MatchCollection matches = r.Matches(google_version);
					// The first match in page order is used. With no match the literal Unknown is
					// returned instead of null or an empty string.
					return matches.Count > 0 ? matches[0].Value : "Unknown";
				}
			}

		}

		/// <summary>
		/// Chooses the first root page: an authenticated user gets MainView as MainPage and anyone
		/// else gets LoginView. Both replace the root in InternalNavigateToAsync.
		/// </summary>
		public async Task InitializeAsync()
		{
			if (_authenticationService.IsUserAuthenticated())
			{
				await NavigateToAsync<MainViewModel>();
			}
			else
				await NavigateToAsync<LoginViewModel>();
		}

		/// <summary>
		/// These overloads only turn the generic argument into a Type and forward it. All except
		/// NavigateToPushAsync end in InternalNavigateToAsync and so share its same-type check.
		/// </summary>
		public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
		{
			return InternalNavigateToAsync(typeof(TViewModel), null);
		}

		/// <summary>
		/// Forwards to the protected NavigateToPushAsync, which pushes even when the top page
		/// already has the same type.
		/// </summary>
		public Task NavigateToPushAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
		{
			return NavigateToPushAsync(typeof(TViewModel), parameter);
		}

		public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
		{
			return InternalNavigateToAsync(typeof(TViewModel), parameter);
		}

		/// <summary>
		/// A positive ind is passed on to the view model's two-argument InitializeAsync; see
		/// InternalNavigateToAsync.
		/// </summary>
		public Task NavigateToAsync<TViewModel>(object parameter, int ind) where TViewModel : ViewModelBase
		{
			return InternalNavigateToAsync(typeof(TViewModel), parameter, ind);
		}

		public Task NavigateToAsync(Type viewModelType)
		{
			return InternalNavigateToAsync(viewModelType, null);
		}

		public async Task ClearBackStack()
		{
			// Acts on the root's own navigation stack, not on a MainView detail stack;
			// PopToRootAsync below handles that case.
			await CurrentApplication.MainPage.Navigation.PopToRootAsync();
		}

		public Task NavigateToAsync(Type viewModelType, object parameter)
		{
			return InternalNavigateToAsync(viewModelType, parameter);
		}

		public async Task NavigateBackAsync()
		{
			// With MainView as root, pages are pushed onto its Detail, so the pop is done on the
			// Detail's navigation stack.
			if (CurrentApplication.MainPage is MainView mainPage)
			{
				await mainPage.Detail.Navigation.PopAsync();
			}
			else if (CurrentApplication.MainPage != null)
			{
				await CurrentApplication.MainPage.Navigation.PopAsync();
			}
		}

		public virtual Task RemoveLastFromBackStackAsync()
		{
			if (CurrentApplication.MainPage is MainView mainPage)
			{
				// Removes the page just below the top, not the top page: with a stack A, B, C it
				// removes B, so going back from C lands on A. With fewer than two pages the index
				// is negative and the indexer throws ArgumentOutOfRangeException.
				mainPage.Detail.Navigation.RemovePage(
					mainPage.Detail.Navigation.NavigationStack[mainPage.Detail.Navigation.NavigationStack.Count - 2]);
			}

			// The removal is synchronous, and the completed task only satisfies the signature.
			// Roots other than MainView are left untouched.
			return Task.FromResult(true);
		}

		public async Task PopToRootAsync()
		{
			// Only a MainView root is handled; any other root leaves every stack unchanged.
			if (CurrentApplication.MainPage is MainView mainPage)
			{
				await mainPage.Detail.Navigation.PopToRootAsync();
			}
		}

		protected virtual async Task InternalNavigateToAsync(Type viewModelType, object parameter, int ind = 0)
		{

			Page page;
			// An ind of 0, the default, uses the two-argument overload. Any other value, including
			// a negative one, uses the three-argument overload.
			if (ind == 0)
				page = CreateAndBindPage(viewModelType, parameter);
			else
				page = CreateAndBindPage(viewModelType, parameter, ind);

			// MainView and LoginView become the whole root, which discards every page currently
			// shown.
			if (page is MainView)
			{
				CurrentApplication.MainPage = page;
			}
			else if (page is LoginView)
			{
				CurrentApplication.MainPage = page;

			}
			else if (CurrentApplication.MainPage is MainView mainPage)
			{
				// The Detail may be any page; only a _NavigationPage can take a push.
				var settingPage = mainPage.Detail as _NavigationPage;
				if (settingPage != null)
				{
					// Skips the push when the top detail page already has this page type, for
					// example when the open screen is chosen again. The new page and its view
					// model are still created, and InitializeAsync below still runs for that page
					// even though it is never shown.
					if (settingPage.CurrentPage.GetType() != page.GetType())
					{
						await settingPage.PushAsync(page);
					}
				}
				else
				{
					// When the Detail is not a _NavigationPage, the new page becomes the root of a
					// fresh _NavigationPage that replaces the Detail, dropping the previous detail
					// content.
					settingPage = new _NavigationPage(page);
					mainPage.Detail = settingPage;
				}

				// IsPresented is cleared on MainView after every navigation that happens inside
				// it.
				mainPage.IsPresented = false;
			}
			else
			{
				// Without a MainView root, pages stack on a _NavigationPage root. When the root is
				// something else, such as LoginView, a new _NavigationPage is created around the
				// page.
				var navigationPage = CurrentApplication.MainPage as _NavigationPage;
				if (navigationPage != null)
				{
					await navigationPage.PushAsync(page);
				}
				else
				{
					CurrentApplication.MainPage = new _NavigationPage(page);
				}
			}

			// Initialization runs only after the page has been pushed or set as root. Only a
			// positive ind reaches the two-argument call: with ind set to -1, the three-argument
			// overload creates the page but InitializeAsync receives just the parameter.
			if (ind > 0)
				await (page.BindingContext as ViewModelBase).InitializeAsync(parameter, ind);
			else
				await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
		}


		/// <summary>
		/// Places pages the same way as InternalNavigateToAsync but has no ind overloads and no
		/// same-type check, so a page can be pushed over another instance of its own type.
		/// </summary>
		protected virtual async Task NavigateToPushAsync(Type viewModelType, object parameter)
		{

			Page page;
			page = CreateAndBindPage(viewModelType, parameter);

			if (page is MainView)
			{
				CurrentApplication.MainPage = page;
			}
			else if (page is LoginView)
			{
				CurrentApplication.MainPage = page;

			}
			else if (CurrentApplication.MainPage is MainView mainPage)
			{
				var settingPage = mainPage.Detail as _NavigationPage;
				if (settingPage != null)
				{
					// Always pushes, even when the top page has the same type.
					await settingPage.PushAsync(page);

				}
				else
				{
					settingPage = new _NavigationPage(page);
					mainPage.Detail = settingPage;
				}

				mainPage.IsPresented = false;
			}
			else
			{
				var navigationPage = CurrentApplication.MainPage as _NavigationPage;
				if (navigationPage != null)
				{
					await navigationPage.PushAsync(page);
				}
				else
				{
					CurrentApplication.MainPage = new _NavigationPage(page);
				}
			}

			// As in InternalNavigateToAsync, the view model is initialized only after its page has
			// been placed.
			await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
		}
		protected Type GetPageTypeForViewModel(Type viewModelType)
		{
			// Every view model reached by navigation must be registered in
			// CreatePageViewModelMappings; otherwise this throws KeyNotFoundException before any
			// page is built.
			if (!_mappings.ContainsKey(viewModelType))
			{
				throw new KeyNotFoundException(
					$"No map for ${viewModelType} was found on navigation mappings");
			}

			return _mappings[viewModelType];
		}

		protected Page CreateAndBindPage(Type viewModelType, object parameter, int ind)
		{
			Type pageType = GetPageTypeForViewModel(viewModelType);

			if (pageType == null)
			{
				throw new Exception($"Mapping type for {viewModelType} is not a page");
			}
			try
			{
				// Activator needs a public parameterless constructor on the page type.
				Page page = Activator.CreateInstance(pageType) as Page;
					// The view model comes from AppContainer and is bound as the BindingContext.
					// The navigation parameter reaches it later through InitializeAsync, not here.
					var  viewModel = AppContainer.Resolve(viewModelType) as ViewModelBase;

				page.BindingContext = viewModel;

				return page;
			}
			catch (Exception ex)
			{
				throw;
			}
			return null;

		}

		/// <summary>
		/// Same steps as the overload above; InternalNavigateToAsync chooses between the two by
		/// ind.
		/// </summary>
		protected Page CreateAndBindPage(Type viewModelType, object parameter)
		{
			Type pageType = GetPageTypeForViewModel(viewModelType);

			if (pageType == null)
			{
				throw new Exception($"Mapping type for {viewModelType} is not a page");
			}
			try
			{
				Page page = Activator.CreateInstance(pageType) as Page;
				var viewModel = AppContainer.Resolve(viewModelType) as ViewModelBase;

				page.BindingContext = viewModel;

				return page;
			}
			catch (Exception ex)
			{
				throw;
			}
			return null;
		}

		/// <summary>
		/// Registers one page type per view model type. Some view models map to views whose names
		/// differ from their own, such as CompanyViewModel to CompanyListView and
		/// EmployeesFormViewModel to EmployeeFormView. The page type therefore cannot be derived
		/// from the view model name, and each new screen needs an entry here.
		/// </summary>
		private void CreatePageViewModelMappings()
		{
			// Auth
			_mappings.Add(typeof(LoginViewModel), typeof(LoginView));
			_mappings.Add(typeof(SignupViewModel), typeof(SignupView));
			_mappings.Add(typeof(ForgotPasswordViewModel), typeof(ForgotPasswordView));
			_mappings.Add(typeof(AppUpdateViewModel), typeof(AppUpdateView));

			//Main
			_mappings.Add(typeof(MainViewModel), typeof(MainView));
			_mappings.Add(typeof(MenuViewModel), typeof(MenuView));

			// Customer
			_mappings.Add(typeof(CustomerListViewModel), typeof(CustomerListView));
			 _mappings.Add(typeof(CustomerFormViewModel), typeof(CustomerFormView));

			// Vendor
			_mappings.Add(typeof(VendorListViewModel), typeof(VendorListView));
			 _mappings.Add(typeof(VendorFormViewModel), typeof(VendorFormView));
			 
			// Company
			_mappings.Add(typeof(CompanyViewModel), typeof(CompanyListView));
			_mappings.Add(typeof(CompanyFormViewModel), typeof(CompanyFormView));

			// Customer Category
			   _mappings.Add(typeof(CustomerCategoryListViewModel), typeof(CustomerCategoryListView));
			   _mappings.Add(typeof(CustomerCategoryFormViewModel), typeof(CustomerCategoryFormView));

			// Vendor Category
			_mappings.Add(typeof(VendorCategoryListViewModel), typeof(VendorCategoryListView));
			 _mappings.Add(typeof(VendorCategoryFormViewModel), typeof(VendorCategoryFormView));

			// Access Message
			   _mappings.Add(typeof(AccessMessageViewModel), typeof(AccessMessageView));

			//Expense
			 _mappings.Add(typeof(ExpenseListViewModel), typeof(ExpenseListView));
			 _mappings.Add(typeof(ExpensePostViewModel), typeof(ExpensePostView));
			 _mappings.Add(typeof(ExpenseDetailPostViewModel), typeof(ExpenseDetailPostView));

			// Product Category
			 _mappings.Add(typeof(ProductCategoryListViewModel), typeof(ProductCategoryListView));
			 _mappings.Add(typeof(ProductCategoryFormViewModel), typeof(ProductCategoryFormView));

			// Adjustment Types
			 _mappings.Add(typeof(AdjustmentTypesListViewModel), typeof(AdjustmentTypesListView));
			 _mappings.Add(typeof(AdjustmentTypesFormViewModel), typeof(AdjustmentTypesFormView));

			// Warehouse
			    _mappings.Add(typeof(WarehouseListViewModel), typeof(WarehouseListView));

			//Stock Movement
			_mappings.Add(typeof(StockMovementListViewModel), typeof(StockMovementListView));
			_mappings.Add(typeof(StockMovementFormViewModel), typeof(StockMovementFormView));
			_mappings.Add(typeof(StockMovementDetailFormViewModel), typeof(StockMovementDetailFormView));

			 _mappings.Add(typeof(InventoryAdjustmentDetailPostViewModel), typeof(InventoryAdjustmentDetailPostView));

			  _mappings.Add(typeof(InventoryAdjustmentPostViewModel), typeof(InventoryAdjustmentPostView));

			  _mappings.Add(typeof(InventoryAdjustmentListViewModel), typeof(InventoryAdjustmentListView));

			  _mappings.Add(typeof(WarehouseFormViewModel), typeof(WarehouseFormView));

			//Transfer Out
			   _mappings.Add(typeof(TransferOutDetailPostViewModel), typeof(Views.TransferOut.TransferOutDetailPostView));

			  _mappings.Add(typeof(TransferOutPostViewModel), typeof(Views.TransferOut.TransferOutPostView));

			  _mappings.Add(typeof(TransferOutListViewModel), typeof(Views.TransferOut.TransferOutListView));

			 // Transfer In
			 _mappings.Add(typeof(TransferInDetailFormViewModel), typeof(Views.TransferIn.TransferInDetailFormView));

			 _mappings.Add(typeof(TransferInFormViewModel), typeof(Views.TransferIn.TransferInFormView));

			 _mappings.Add(typeof(TransferInListViewModel), typeof(Views.TransferIn.TransferInListView));

			  // Sales Quotation
			  _mappings.Add(typeof(SaleQuotationListViewModel), typeof(SaleQuotationListView));

		   _mappings.Add(typeof(SaleQuotationFormViewModel), typeof(SaleQuotationFormView));

		   _mappings.Add(typeof(SaleQuotationDetailFormViewModel), typeof(SaleQuotationDetailFormView));

			 // Sale Order
			 _mappings.Add(typeof(SaleOrderListViewModel), typeof(SaleOrderListView));

		   _mappings.Add(typeof(SaleOrderFormViewModel), typeof(SaleOrderFormView));

		   _mappings.Add(typeof(SaleOrderDetailFormViewModel), typeof(SaleOrderDetailFormView));

			  // Recurring Invoice
			 _mappings.Add(typeof(RecurringInvoiceListViewModel), typeof(RecurringInvoiceListView));

			 // Purchase Order
			 _mappings.Add(typeof(PurchaseOrderListViewModel), typeof(PurchaseOrderListView));

		   _mappings.Add(typeof(PurchaseOrderFormViewModel), typeof(PurchaseOrderFormView));

		   _mappings.Add(typeof(PurchaseOrderDetailFormViewModel), typeof(PurchaseOrderDetailFormView));

			// Product
			 _mappings.Add(typeof(ProductListViewModel), typeof(ProductListView));

		   _mappings.Add(typeof(ProductFormViewModel), typeof(ProductFormView));

			// Sale Delivery
			 _mappings.Add(typeof(SaleDeliveryListViewModel), typeof(SaleDeliveryListView));

		   _mappings.Add(typeof(SaleDeliveryFormViewModel), typeof(SaleDeliveryFormView));

		   _mappings.Add(typeof(SaleDeliveryDetailFormViewModel), typeof(SaleDeliveryDetailFormView));

			// Sale Invoice
			 _mappings.Add(typeof(SaleInvoiceListViewModel), typeof(SaleInvoiceListView));

		   _mappings.Add(typeof(SaleInvoiceFormViewModel), typeof(SaleInvoiceFormView));

		   _mappings.Add(typeof(SaleInvoiceDetailFormViewModel), typeof(SaleInvoiceDetailFormView));

			// Sale Return
			 _mappings.Add(typeof(SaleReturnListViewModel), typeof(SaleReturnListView));

		   _mappings.Add(typeof(SaleReturnFormViewModel), typeof(SaleReturnFormView));

		   _mappings.Add(typeof(SaleReturnDetailFormViewModel), typeof(SaleReturnDetailFormView));

			  // Serial Number View
			 _mappings.Add(typeof(SerialNumberViewModel), typeof(Views.SerialNumber.SerialNumberFormView));

		   _mappings.Add(typeof(MultipleDiscountViewModel), typeof(Views.MultipleDiscounts.MultipleDiscountFormView));

		  // Customer Settlement 
		  _mappings.Add(typeof(CustomerSettlementListViewModel), typeof(CustomerSettlementListView));

		   // Customer Payment
		   _mappings.Add(typeof(CustomerPaymentListViewModel), typeof(CustomerPaymentListView));

		   _mappings.Add(typeof(CustomerPaymentPostViewModel), typeof(CustomerPaymentPostView));

		    _mappings.Add(typeof(CustomerPaymentDetailPostViewModel), typeof(CustomerPaymentDetailPostView));

		   // Purchase Invoice
		   _mappings.Add(typeof(PurchaseInvoiceListViewModel), typeof(PurchaseInvoiceListView));

		   _mappings.Add(typeof(PurchaseInvoiceFormViewModel), typeof(PurchaseInvoiceFormView));

		  _mappings.Add(typeof(PurchaseInvoiceDetailFormViewModel), typeof(PurchaseInvoiceDetailFormView));

			// Purchase Return
				 _mappings.Add(typeof(PurchaseReturnListViewModel), typeof(PurchaseReturnListView));

			 _mappings.Add(typeof(PurchaseReturnFormViewModel), typeof(PurchaseReturnFormView));

			 _mappings.Add(typeof(PurchaseReturnDetailFormViewModel), typeof(PurchaseReturnDetailFormView));

			 // Purchase Receipt
				   _mappings.Add(typeof(PurchaseReceiptListViewModel), typeof(PurchaseReceiptListView));

			  _mappings.Add(typeof(PurchaseReceiptFormViewModel), typeof(PurchaseReceiptFormView));

			  _mappings.Add(typeof(PurchaseReceiptDetailFormViewModel), typeof(PurchaseReceiptDetailFormView));

			// Customer Refund
			 _mappings.Add(typeof(CustomerRefundListViewModel), typeof(CustomerRefundListView));

		   _mappings.Add(typeof(CustomerRefundPostViewModel), typeof(CustomerRefundPostView));

		    _mappings.Add(typeof(CustomerRefundDetailPostViewModel), typeof(CustomerRefundDetailPostView));

			// Vendor Payment
			 _mappings.Add(typeof(VendorPaymentListViewModel), typeof(VendorPaymentListView));

		   _mappings.Add(typeof(VendorPaymentFormViewModel), typeof(VendorPaymentFormView));

		  _mappings.Add(typeof(VendorPaymentDetailFormViewModel), typeof(VendorPaymentDetailFormView));

			// Vendor refund
			 _mappings.Add(typeof(VendorRefundListViewModel), typeof(VendorRefundListView));

		   _mappings.Add(typeof(VendorRefundFormViewModel), typeof(VendorRefundFormView));

		   _mappings.Add(typeof(VendorRefundDetailFormViewModel), typeof(VendorRefundDetailFormView));

			// Vendor Settlement 
		  _mappings.Add(typeof(VendorSettlementListViewModel), typeof(VendorSettlementListView));

			  // Journal Entry
			 _mappings.Add(typeof(JournalEntryListViewModel), typeof(JournalEntryListView));
			   _mappings.Add(typeof(JournalEntryFormViewModel), typeof(JournalEntryFormView));
			   _mappings.Add(typeof(JournalEntryDetailFormViewModel), typeof(JournalEntryDetailFormView));

			 // Chart Of Account
			 _mappings.Add(typeof(ChartOfAccountListViewModel), typeof(ChartOfAccountListView));

			  // DashBoard
			  _mappings.Add(typeof(DashboardViewModel), typeof(DashboardView));

			  // Bank Account
			 _mappings.Add(typeof(BankAccountListViewModel), typeof(BankAccountListView));

		   _mappings.Add(typeof(BankAccountFormViewModel), typeof(BankAccountFormView));

			 _mappings.Add(typeof(BankDepositListViewModel), typeof(BankDepositListView));

			 _mappings.Add(typeof(TaxesListViewModel), typeof(TaxesListView));

			 _mappings.Add(typeof(TaxesFormViewModel), typeof(TaxesFormView));

			 _mappings.Add(typeof(EmployeesListViewModel), typeof(EmployeesListView));

			 _mappings.Add(typeof(EmployeesFormViewModel), typeof(EmployeeFormView));

			 _mappings.Add(typeof(DepartmentsListViewModel), typeof(DepartmentsListView));

			 _mappings.Add(typeof(DepartmentFormViewModel), typeof(DepartmentsFormView));

			 _mappings.Add(typeof(BrandsListViewModel), typeof(BrandsListView));

			 _mappings.Add(typeof(CustomFieldsListViewModel), typeof(CustomFieldsListView));

			 _mappings.Add(typeof(MasterGroupListViewModel), typeof(MasterGroupListView));

			 _mappings.Add(typeof(DetailGroupAListViewModel), typeof(DetailGroupAListView));

			 _mappings.Add(typeof(DetailGroupBListViewModel), typeof(DetailGroupBListView));

			 _mappings.Add(typeof(DesignationsListViewModel), typeof(DesignationsListView));

			 _mappings.Add(typeof(DesignationFormViewModel), typeof(DesignationFormView));

			_mappings.Add(typeof(CreditNoteListViewModel), typeof(CreditNoteListView));

			  // Debit Note
			     _mappings.Add(typeof(DebitNoteListViewModel), typeof(DebitNoteListView));

			 // Fund Transfer
			     _mappings.Add(typeof(FundTransferListViewModel), typeof(FundTransferListView));

			 // SyncViewModel maps to SyncView in the Views.Sync namespace.
			 _mappings.Add(typeof(SyncViewModel), typeof(Views.Sync.SyncView));

				  // Report
			  _mappings.Add(typeof(ReportListViewModel), typeof(ReportListView));

				 // Customer Ledger
			  _mappings.Add(typeof(CustomerLedgerReportFormViewModel), typeof(Views.Reports.CustomerLedger.CustomerLedgerReportFormView));

					//Inventory Detail
			  _mappings.Add(typeof(InventoryDetailReportFormViewModel), typeof(InventoryDetailReportFormView));

				//Referral Program
			   _mappings.Add(typeof(ReferralProgramViewModel), typeof(Views.ReferralProgram.ReferralProgram));

				// Point History
			  _mappings.Add(typeof(PointHistoryViewModel), typeof(Views.ReferralProgram.PointHistory));

				 // Internet Connectivity Issue
			  _mappings.Add(typeof(InternetConnectivityIssueViewModel), typeof(Views.InternetConnectivityIssue.InternetConnectivityIssue));

			  // Inventory DetailWithValue Report
			  _mappings.Add(typeof(InventoryDetailWithValueReportFormViewModel), typeof(InventoryDetailWithValueReportFormView));

			 // Customer Invoice
			  _mappings.Add(typeof(CustomerInvoiceReportFormViewModel), typeof(CustomerInvoiceReportFormView));

			   // Customer Delivery
			   _mappings.Add(typeof(CustomerDeliveryReportFormViewModel), typeof(CustomerDeliveryReportFormView));

			  // Customer Payment
			  _mappings.Add(typeof(CustomerPaymentReportFormViewModel), typeof(CustomerPaymentReportFormView));

			  // Customer Balances
			  _mappings.Add(typeof(CustomerBalancesReportFormViewModel), typeof(CustomerBalancesReportFormView));

				  //Expense Detail
			  _mappings.Add(typeof(ExpenseDetailReportFormViewModel), typeof(ExpenseDetailReportFormView));

				  // Aged AccountReceivable
			  _mappings.Add(typeof(AgedAccountReceivableReportFormViewModel), typeof(AgedAccountReceivableReportFormView));

				 // Vendor Ledger
			  _mappings.Add(typeof(VendorLedgerReportFormViewModel), typeof(VendorLedgerReportFormView));
			  // The customer ledger and consolidated ledger report view models both map to views
			  // in the Views.Reports.CustomerLedger namespace.
			  _mappings.Add(typeof(ConsolidatedLedgerReportFormViewModel), typeof(Views.Reports.CustomerLedger.ConsolidatedLedgerReportFormView));

			   //Due Invoice
			  _mappings.Add(typeof(DueInvoiceReportFormViewModel), typeof(DueInvoiceReportFormView));

			  _mappings.Add(typeof(ProductLedgerReportFormViewModel), typeof(Views.Reports.ProductLedgerReport.ProductLedgerReport));

			  _mappings.Add(typeof(SaleOrderReportFormViewModel), typeof(Views.Reports.SaleOrderReport.SaleOrderReport));

			  _mappings.Add(typeof(ProductWiseProfitReportFormViewModel), typeof(Views.Reports.ProductWiseProfitReport.ProductWiseProfitReport));


			  _mappings.Add(typeof(ProfitOrLossReportFormViewModel), typeof(Views.Reports.ProfitOrLossReport.ProfitOrLossReport));

			  _mappings.Add(typeof(CustomerRefundReportFormViewModel), typeof(Views.Reports.CustomerRefundReport.CustomerRefundReport));

			  _mappings.Add(typeof(AccountLedgerReportFormViewModel), typeof(Views.Reports.AccountLedgerReport.AccountLedgerReport));
			  
			  _mappings.Add(typeof(SaleReturnReportFormViewModel), typeof(Views.Reports.SaleReturnReport.SaleReturnReport));
			  // The dictionary is read only through lookups by key, so entry order has no effect;
			  // only the uniqueness of each view model key matters.
			  _mappings.Add(typeof(RegionListViewModel), typeof(Views.Regions.RegionListView));


		}
	}

}
