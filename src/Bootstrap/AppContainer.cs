/*
 * Builds the app's one Autofac container and gives access to it through two static lookup methods.
 * RegisterDependencies creates a fresh ContainerBuilder. It registers view models under their own
 * concrete types, and services, the local database helper, the sync service and the generic
 * repository under their interfaces. It then stores the built container in a static field. Resolve
 * and Resolve<T> only forward to that stored container, so RegisterDependencies has to run before
 * any lookup. Only SettingsService is shared; every other registration keeps Autofac's default
 * lifetime, so each lookup yields a new object.
 */
using System;
using Autofac;
using LorroTix.Api.Core;
using LorroTix.Helper;
using LorroTix.Services;
using LorroTix.Services.Helper;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Reports;

namespace LorroTix.Bootstrap
{
    /// <summary>
    /// A static entry point instead of an injected object: any code can obtain view models and
    /// services through the class itself, without holding a reference to the container.
    /// </summary>
    public class AppContainer
    {
        /// <summary>
        /// Null until RegisterDependencies has run. Both Resolve overloads dereference it without a
        /// check, so a lookup made before then throws NullReferenceException. Each call to
        /// RegisterDependencies replaces it with a newly built container.
        /// </summary>
        static IContainer _container;
        /// <summary>
        /// Registers every type the app resolves, then builds the container. Autofac does not check
        /// at Build time that constructor parameters can be met. A view model whose constructor
        /// needs an interface that is not registered here fails only when it is first resolved, not
        /// at startup. If a service were registered twice, Autofac would hand out the later
        /// registration by default.
        /// </summary>
        public static void RegisterDependencies()
        {
            // A new builder on each call, since an Autofac ContainerBuilder can be built only
            // once; nothing registered on an earlier call carries over.
            var builder = new ContainerBuilder();

            //[VM] ViewModels

            //[V M] Login
            builder.RegisterType<LoginViewModel>();
            // View models are registered without As, so they are reachable only under their own
            // concrete type, for example Resolve<SignupViewModel>(). With no lifetime set, every
            // resolve constructs a new instance with fresh state. Autofac fills its constructor
            // from the services registered further down.
            builder.RegisterType<SignupViewModel>();
            builder.RegisterType<ForgotPasswordViewModel>();
            builder.RegisterType<AppUpdateViewModel>();
            //[V M] Menu
            builder.RegisterType<MainViewModel>();
            builder.RegisterType<MenuViewModel>();

            //[V M] Customer
            builder.RegisterType<CustomerListViewModel>();
            builder.RegisterType<CustomerFormViewModel>();

            //[V M] Vendor
            builder.RegisterType<VendorListViewModel>();
            builder.RegisterType<VendorFormViewModel>();
            //[V M]Warehouse
            builder.RegisterType<WarehouseListViewModel>();

            //[V M] InventoryAdjustment
            builder.RegisterType<InventoryAdjustmentDetailPostViewModel>();
            // List, post and detail view models are separate registrations. Two resolves of
            // InventoryAdjustmentPostViewModel give two independent objects, so whatever state one
            // screen keeps lives only in its own instance.
            builder.RegisterType<InventoryAdjustmentListViewModel>();
            builder.RegisterType<InventoryAdjustmentPostViewModel>();

            //[V M] TransferOut
            builder.RegisterType<TransferOutListViewModel>();
            builder.RegisterType<TransferOutPostViewModel>();
            builder.RegisterType<TransferOutDetailPostViewModel>();
            // [V M] TransferIn
            builder.RegisterType<TransferInListViewModel>();
            builder.RegisterType<TransferInFormViewModel>();
            builder.RegisterType<TransferInDetailFormViewModel>();

            // Registered apart from WarehouseListViewModel, which has no effect: Autofac keys
            // registrations by type, so their place in this method does not change how anything is
            // resolved.
            builder.RegisterType<WarehouseFormViewModel>();
            //[V M] Customer Category
            builder.RegisterType<CustomerCategoryListViewModel>();
            builder.RegisterType<CustomerCategoryFormViewModel>();

            //[V M] Vendor Category
            builder.RegisterType<VendorCategoryListViewModel>();
            builder.RegisterType<VendorCategoryFormViewModel>();

            //[V M] Expense
            builder.RegisterType<ExpenseListViewModel>();
            builder.RegisterType<ExpensePostViewModel>();
            builder.RegisterType<ExpenseDetailPostViewModel>();
            //[V M]Product Category
            builder.RegisterType<ProductCategoryListViewModel>();
            builder.RegisterType<ProductCategoryFormViewModel>();

            //[V M] Adjustment Types
            builder.RegisterType<AdjustmentTypesListViewModel>();
            builder.RegisterType<AdjustmentTypesFormViewModel>();

            //[V M] Reports
            builder.RegisterType<CustomerLedgerReportFormViewModel>();
            builder.RegisterType<InventoryDetailReportFormViewModel>();
            // ReferralProgramViewModel and PointHistoryViewModel sit among the report view models;
            // the grouping is only for reading and each is resolved by its own type like the rest.
            builder.RegisterType<ReferralProgramViewModel>();
            builder.RegisterType<PointHistoryViewModel>();
            builder.RegisterType<InventoryDetailWithValueReportFormViewModel>();
            builder.RegisterType<CustomerInvoiceReportFormViewModel>();
            builder.RegisterType<CustomerDeliveryReportFormViewModel>();
            builder.RegisterType<CustomerPaymentReportFormViewModel>();
            builder.RegisterType<CustomerBalancesReportFormViewModel>();
            builder.RegisterType<ExpenseDetailReportFormViewModel>();
            builder.RegisterType<AgedAccountReceivableReportFormViewModel>();
            builder.RegisterType<VendorLedgerReportFormViewModel>();
            builder.RegisterType<ConsolidatedLedgerReportFormViewModel>();
            builder.RegisterType<DueInvoiceReportFormViewModel>();
            builder.RegisterType<ProductLedgerReportFormViewModel>();
            builder.RegisterType<SaleOrderReportFormViewModel>();
            builder.RegisterType<ProductWiseProfitReportFormViewModel>();
            builder.RegisterType<ProfitOrLossReportFormViewModel>();
            builder.RegisterType<CustomerRefundReportFormViewModel>();
            builder.RegisterType<AccountLedgerReportFormViewModel>();
            builder.RegisterType<SaleReturnReportFormViewModel>();

            //[V M]Company
            builder.RegisterType<CompanyViewModel>();
            // CompanyViewModel and CompanyFormViewModel are separate per-dependency registrations,
            // so resolving one does not create or reuse the other.
            builder.RegisterType<CompanyFormViewModel>();

            // [V M] AccessMessageViewModel
            builder.RegisterType<AccessMessageViewModel>();

            //[V M] StockMovement
            builder.RegisterType<StockMovementListViewModel>();
            builder.RegisterType<StockMovementFormViewModel>();
            builder.RegisterType<StockMovementDetailFormViewModel>();

            //[V M] Sale Quotation
            builder.RegisterType<SaleQuotationListViewModel>();
            builder.RegisterType<SaleQuotationFormViewModel>();
            builder.RegisterType<SaleQuotationDetailFormViewModel>();

            //[V M] Sale Order
            builder.RegisterType<SaleOrderListViewModel>();
            builder.RegisterType<SaleOrderFormViewModel>();
            builder.RegisterType<SaleOrderDetailFormViewModel>();

            //[V M] Purchase Order
            builder.RegisterType<PurchaseOrderListViewModel>();
            builder.RegisterType<PurchaseOrderFormViewModel>();
            builder.RegisterType<PurchaseOrderDetailFormViewModel>();

            //[V M] Sale Delivery
            builder.RegisterType<SaleDeliveryListViewModel>();
            builder.RegisterType<SaleDeliveryFormViewModel>();
            builder.RegisterType<SaleDeliveryDetailFormViewModel>();

            // [V M] Sale Invoice
            builder.RegisterType<SaleInvoiceListViewModel>();
            builder.RegisterType<SaleInvoiceFormViewModel>();
            builder.RegisterType<SaleInvoiceDetailFormViewModel>();

            //[V M] Sale Return
            builder.RegisterType<SaleReturnListViewModel>();
            builder.RegisterType<SaleReturnFormViewModel>();
            builder.RegisterType<SaleReturnDetailFormViewModel>();

            builder.RegisterType<SerialNumberViewModel>();

            // [V M] MultipleDiscountViewModel
            builder.RegisterType<MultipleDiscountViewModel>();

            //[V M] Purchase Receipt
            builder.RegisterType<PurchaseReceiptListViewModel>();
            builder.RegisterType<PurchaseReceiptFormViewModel>();
            builder.RegisterType<PurchaseReceiptDetailFormViewModel>();

            //[V M] Recurring Invoice
            builder.RegisterType<RecurringInvoiceListViewModel>();

            //[V M] Purchase Return
            builder.RegisterType<PurchaseReturnListViewModel>();
            builder.RegisterType<PurchaseReturnFormViewModel>();
            builder.RegisterType<PurchaseReturnDetailFormViewModel>();
            //[V M]  Purchase Invoice
            builder.RegisterType<PurchaseInvoiceListViewModel>();
            builder.RegisterType<PurchaseInvoiceFormViewModel>();
            builder.RegisterType<PurchaseInvoiceDetailFormViewModel>();
            // [V M] CustomerSettlement
            builder.RegisterType<CustomerSettlementListViewModel>();
            //[V M] Product
            builder.RegisterType<ProductListViewModel>();
            builder.RegisterType<ProductFormViewModel>();

            //[V M]Customer Refund
            builder.RegisterType<CustomerRefundListViewModel>();
            builder.RegisterType<CustomerRefundPostViewModel>();
            builder.RegisterType<CustomerRefundDetailPostViewModel>();
            //[V M]Vendor Refund
            builder.RegisterType<VendorRefundListViewModel>();
            builder.RegisterType<VendorRefundFormViewModel>();
            builder.RegisterType<VendorRefundDetailFormViewModel>();

            //[V M] Vendor payment
            builder.RegisterType<VendorPaymentListViewModel>();
            builder.RegisterType<VendorPaymentFormViewModel>();
            builder.RegisterType<VendorPaymentDetailFormViewModel>();
            //[V M] Customer payment
            builder.RegisterType<CustomerPaymentListViewModel>();
            builder.RegisterType<CustomerPaymentPostViewModel>();
            builder.RegisterType<CustomerPaymentDetailPostViewModel>();

            //[V M]Vendor Settlement
            builder.RegisterType<VendorSettlementListViewModel>();
            // Journal entry, chart of account, bank, employee and the other master-data view
            // models follow with no grouping comments. They are registered the same way, under
            // their concrete types with a new instance per resolve.
            builder.RegisterType<JournalEntryListViewModel>();
            builder.RegisterType<JournalEntryFormViewModel>();
            builder.RegisterType<JournalEntryDetailFormViewModel>();

            builder.RegisterType<ChartOfAccountListViewModel>();
            builder.RegisterType<DashboardViewModel>();
            builder.RegisterType<BankAccountListViewModel>();
            builder.RegisterType<BankAccountFormViewModel>();
            builder.RegisterType<BankDepositListViewModel>();
            builder.RegisterType<EmployeesListViewModel>();
            builder.RegisterType<EmployeesFormViewModel>();
            builder.RegisterType<DepartmentsListViewModel>();
            builder.RegisterType<DepartmentFormViewModel>();
            builder.RegisterType<BrandsListViewModel>();
            builder.RegisterType<CustomFieldsListViewModel>();
            builder.RegisterType<MasterGroupListViewModel>();
            builder.RegisterType<RegionListViewModel>();
            builder.RegisterType<DetailGroupAListViewModel>();
            builder.RegisterType<DetailGroupBListViewModel>();
            builder.RegisterType<DesignationsListViewModel>();
            builder.RegisterType<CreditNoteListViewModel>();
            builder.RegisterType<DebitNoteListViewModel>();
            builder.RegisterType<FundTransferListViewModel>();
            builder.RegisterType<TaxesListViewModel>();
            builder.RegisterType<TaxesFormViewModel>();
            builder.RegisterType<DesignationFormViewModel>();
            builder.RegisterType<ReportListViewModel>();
            // Last view model registration. A new view model must be added in this method, before
            // Build, or resolving it throws ComponentNotRegisteredException.
            builder.RegisterType<InternetConnectivityIssueViewModel>();

            // Services
            builder.RegisterType<ConnectionService>().As<IConnectionService>();
            // Each implementation is exposed only under its interface.
            // Resolve<IDashboardService>() works, while Resolve<DashboardService>() throws
            // ComponentNotRegisteredException. Swapping an implementation means changing only the
            // class named in RegisterType.
            builder.RegisterType<DashboardService>().As<IDashboardService>();
            builder.RegisterType<BusinessService>().As<IBusinessService>();
            builder.RegisterType<BrandService>().As<IBrandService>();
            builder.RegisterType<NavigationService>().As<INavigationService>();
            builder.RegisterType<AuthenticationService>().As<IAuthenticationService>();
            builder.RegisterType<DialogService>().As<IDialogService>();
            // SingleInstance makes the container create SettingsService once and hand that same
            // object to every consumer, so any state it holds is seen by every view model and
            // service resolved from this container. A second RegisterDependencies call builds a
            // new container with its own separate instance.
            builder.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();
            // Per-dependency like the other services, so each consumer gets its own
            // CompanySelector; anything it must share across screens cannot rely on one selector
            // instance.
            builder.RegisterType<CompanySelector>().As<ICompanySelector>();
            builder.RegisterType<CompanyService>().As<ICompanyService>();
            builder.RegisterType<CustomerService>().As<ICustomerService>();
            builder.RegisterType<CustomerCategoryService>().As<ICustomerCategoryService>();
            builder.RegisterType<VendorService>().As<IVendorService>();
            builder.RegisterType<VendorCategoryService>().As<IVendorCategoryService>();
            builder.RegisterType<ExpenseService>().As<IExpenseService>();
            builder.RegisterType<WarehouseService>().As<IWarehouseService>();
            builder.RegisterType<ProductCategoryService>().As<IProductCategoryService>();
            builder.RegisterType<TaxesService>().As<ITaxesService>();
            builder.RegisterType<BranchService>().As<IBranchService>();
            builder.RegisterType<CurrencyService>().As<ICurrencyService>();
            builder.RegisterType<ProjectService>().As<IProjectService>();
            builder.RegisterType<DimensionService>().As<IDimensionService>();
            builder.RegisterType<AccountService>().As<IAccountService>();
            builder.RegisterType<SaleQuotationService>().As<ISaleQuotationService>();
            builder.RegisterType<SaleOrderService>().As<ISaleOrderService>();
            builder.RegisterType<SaleDeliveryService>().As<ISaleDeliveryService>();
            builder.RegisterType<SaleInvoiceService>().As<ISaleInvoiceService>();
            builder.RegisterType<SaleReturnService>().As<ISaleReturnService>();
            builder.RegisterType<CustomerSettlementService>().As<ICustomerSettlementService>();
            builder.RegisterType<PurchaseOrderService>().As<IPurchaseOrderService>();
            builder.RegisterType<PurchaseReceiptService>().As<IPurchaseReceiptService>();
            builder.RegisterType<PurchaseInvoiceService>().As<IPurchaseInvoiceService>();
            builder.RegisterType<PurchaseReturnService>().As<IPurchaseReturnService>();
            builder.RegisterType<UnitService>().As<IUnitService>();
            builder.RegisterType<CustomerRefundService>().As<ICustomerRefundService>();
            builder.RegisterType<CustomerPaymentService>().As<ICustomerPaymentService>();
            builder.RegisterType<VendorPaymentService>().As<IVendorPaymentService>();
            builder.RegisterType<VendorRefundService>().As<IVendorRefundService>();
            builder.RegisterType<VendorSettlementService>().As<IVendorSettlementService>();
            builder.RegisterType<JournalEntryService>().As<IJournalEntryService>();
            builder.RegisterType<BankAccountService>().As<IBankAccountService>();
            builder.RegisterType<StockMovementService>().As<IStockMovementService>();
            builder.RegisterType<InventoryAdjustmentService>().As<IInventoryAdjustmentService>();
            builder.RegisterType<BankDepositService>().As<IBankDepositService>();
            builder.RegisterType<CreditNoteService>().As<ICreditNoteService>();
            builder.RegisterType<DebitNoteService>().As<IDebitNoteService>();
            builder.RegisterType<FundTransferService>().As<IFundTransferService>();
            builder.RegisterType<CountryService>().As<ICountryService>();
            builder.RegisterType<EmployeesService>().As<IEmployeesService>();
            builder.RegisterType<DepartmentsService>().As<IDepartmentsService>();
            builder.RegisterType<DesignationsService>().As<IDesignationsService>();
            builder.RegisterType<ContactService>().As<IContactService>();
            builder.RegisterType<MasterGroupService>().As<IMasterGroupService>();
            builder.RegisterType<DiscountService>().As<IDiscountService>();
            builder.RegisterType<RegionService>().As<IRegionService>();
            builder.RegisterType<ZoneService>().As<IZoneService>();
            builder.RegisterType<TerritoryService>().As<ITerritoryService>();
            builder.RegisterType<AreaService>().As<IAreaService>();
            builder.RegisterType<SubAreaService>().As<ISubAreaService>();
            builder.RegisterType<SalesPersonService>().As<ISalesPersonService>();
            builder.RegisterType<SalesmanService>().As<ISalesmanService>();
            builder.RegisterType<OrderBookerService>().As<IOrderBookerService>();
            builder.RegisterType<DeliveryPersonService>().As<IDeliveryPersonService>();
            builder.RegisterType<TransferOutService>().As<ITransferOutService>();
            builder.RegisterType<TransferInService>().As<ITransferInService>();
            builder.RegisterType<DetailAGroupService>().As<IDetailAGroupService>();
            builder.RegisterType<DetailBGroupService>().As<IDetailBGroupService>();
            builder.RegisterType<AdjustmentTypesService>().As<IAdjustmentTypesService>();
            builder.RegisterType<AttachmentService>().As<IAttachmentService>();
            builder.RegisterType<CustomFieldService>().As<ICustomFieldService>();
            builder.RegisterType<CustomerLedgerReportService>().As<ICustomerLedgerReportService>();
            builder.RegisterType<InventoryDetailReportService>().As<IInventoryDetailReportService>();
            builder.RegisterType<InventoryDetailWithValueReportService>().As<IInventoryDetailWithValueReportService>();
            builder.RegisterType<CustomerInvoiceReportService>().As<ICustomerInvoiceReportService>();
            builder.RegisterType<CustomerDeliveryReportService>().As<ICustomerDeliveryReportService>();
            builder.RegisterType<CustomerPaymentReportService>().As<ICustomerPaymentReportService>();
            builder.RegisterType<CustomerBalancesReportService>().As<ICustomerBalancesReportService>();
            builder.RegisterType<ExpenseDetailReportService>().As<IExpenseDetailReportService>();
            builder.RegisterType<AgedAccountReceivableReportService>().As<IAgedAccountReceivableReportService>();
            builder.RegisterType<VendorLedgerReportService>().As<IVendorLedgerReportService>();
            builder.RegisterType<ReferralProgramService>().As<IReferralProgramService>();
            builder.RegisterType<ConsolidatedLedgerReportService>().As<IConsolidatedLedgerReportService>();
            builder.RegisterType<DueInvoiceReportService>().As<IDueInvoiceReportService>();
            // The class and interface names end in Services, unlike the others; constructors must
            // ask for IProductLedgerReportServices spelled exactly that way or resolution fails.
            builder.RegisterType<ProductLedgerReportServices>().As<IProductLedgerReportServices>();
            builder.RegisterType<SaleOrderReportService>().As<ISaleOrderReportService>();
            builder.RegisterType<ProductWiseProfitReportService>().As<IProductWiseProfitReportService>();
            builder.RegisterType<ProfitOrLossReportService>().As<IProfitOrLossReportService>();
            builder.RegisterType<CustomerRefundReportService>().As<ICustomerRefundReportService>();
            builder.RegisterType<AccountLedgerReportService>().As<IAccountLedgerReportService>();
            // Each report view model resolves only if every interface its constructor takes is
            // registered somewhere in this method. One missing report service breaks only the
            // screens that depend on it, and only when they are resolved.
            builder.RegisterType<SaleReturnReportService>().As<ISaleReturnReportService>();

            // ProductService and BatchService follow the report services; as with the view models,
            // this order has no effect on resolution.
            builder.RegisterType<ProductService>().As<IProductService>();
            // The local database helper registered next is per-dependency too, so each object that
            // takes ISQLLiteHelper in its constructor receives its own helper object.
            builder.RegisterType<BatchService>().As<IBatchService>();
            // local DB
            builder.RegisterType<SQLLiteHelper>().As<ISQLLiteHelper>();

            // Sync
            builder.RegisterType<SyncService>().As<ISyncService>();
            // Registered like the other view models, under its concrete type, so each resolve
            // gives a new sync view model.
            builder.RegisterType<SyncViewModel>();

            // Repositories
            builder.RegisterType<GenericRepository>().As<IGenericRepository>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);

            // GenericRepository, registered just above, is the only registration with
            // PropertiesAutowired. After constructing it, Autofac also sets its public settable
            // properties from the container. AllowCircularDependencies tells Autofac to permit
            // those properties to point back into a chain that includes the repository. Build then
            // fixes the registrations into the container kept in _container; lookups see only what
            // was registered before this line.
            _container = builder.Build();
        }

        /// <summary>
        /// Non-generic lookup for callers that hold the type as a Type value; the result is object
        /// and must be cast by the caller. An unregistered type, or a service's concrete class
        /// instead of its interface, makes Autofac throw ComponentNotRegisteredException.
        /// </summary>
        public static object Resolve(Type typeName)
        {
            return _container.Resolve(typeName);
        }
        /// <summary>
        /// Typed form of the same lookup. T must be a registered view model type or service
        /// interface. Resolve&lt;ISettingsService&gt;() returns the one shared SettingsService,
        /// while Resolve&lt;CustomerListViewModel&gt;() returns a new instance on every call.
        /// </summary>
        public static T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
