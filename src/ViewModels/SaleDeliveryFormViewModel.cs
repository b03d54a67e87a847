/*
 * Runs the add, edit and read-only form for one sale delivery. A single SaleDelivery object sits
 * behind every picker: the selection setters copy customer, warehouse, series and master group ids
 * into it, and OnSave validates it and sends it to ISaleDeliveryService. The record's Id and
 * Status choose which button flags are set (ShowActionButtons) and which options the action sheet
 * offers (OnDisplayActionSheetCommand). Detail lines are edited on another page and come back
 * through a MessagingCenter subscription that removes itself. Photos are uploaded through
 * IAttachmentService. Outcomes are broadcast through MessagingCenter so other view models can
 * refresh their lists.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// View model for one sale delivery. It holds the record being edited, the lookup lists its
    /// pickers need, and the commands for saving, status changes, PDF export and attachments.
    /// </summary>
    internal class SaleDeliveryFormViewModel : ViewModelBase
    {
        private readonly ISaleDeliveryService _saleDeliveryService;
        private readonly IWarehouseService _warehouseService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly ICustomerService _customerService;

        /// <summary>
        /// Row index of the detail line last swiped in the list. OnSwipe sets it, and -1 means no
        /// row, which makes OnDeleteSaleDeliveryDetail show a toast instead of deleting.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// The record every picker writes into and every service call sends. It is replaced
        /// wholesale on load, copy, save-and-new and save-and-continue.
        /// </summary>
        private SaleDelivery saleDelivery;

        public SaleDelivery SaleDelivery
        {
            get { return saleDelivery; }
            // Each assignment recomputes the button flags from the new record's Id and Status. The
            // constructor's first assignment, with Id 0, therefore lands in the "new" branch.
            set { SetProperty(ref saleDelivery, value); ShowActionButtons(); }
        }

        /// <summary>
        /// Holds a colour string for the detail-list button. It is red when the record has no
        /// detail lines and the other colour once any line exists, so an empty save can be flagged
        /// visually.
        /// </summary>
        private string saleDeliveryDetailButtonBorderColor;

        public string SaleDeliveryDetailButtonBorderColor
        {
            get { return saleDeliveryDetailButtonBorderColor; }
            set { SetProperty(ref saleDeliveryDetailButtonBorderColor, value); }
        }

        private ObservableCollection<Customer> customerList;

        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set { SetProperty(ref customerList, value); }
        }

        private Customer selectedCustomer;

        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            // Writes the customer id into the current SaleDelivery, and writes 0 when cleared.
            // This is why the record must be assigned before the customer whenever both change.
            // SaveAndNew, for example, replaces the record first and then sets this to null, so
            // the fresh record gets CustomerId 0.
            set { SetProperty(ref selectedCustomer, value); SaleDelivery.CustomerId = selectedCustomer == null ? 0 : selectedCustomer.Id; }
        }

        /// <summary>
        /// Sets the six Show* flags from Id and Status by comparing enum values in order. Void or
        /// Invoiced shows only copy/print. A status strictly between Pending and Completed shows
        /// the after-approval set. Any other status at or above Pending shows options and save. A
        /// saved record below Pending also gets the pending option. Id 0 is treated as new and
        /// shows only save.
        /// </summary>
        private void ShowActionButtons()
        {


            // Checked first so that Void and Invoiced records end up read-only, even though their
            // ordinal position could also satisfy the later range tests.
            if (SaleDelivery.Id > 0 && (SaleDelivery.Status == SaleDeliveryStatus.Void || SaleDelivery.Status == SaleDeliveryStatus.Invoiced))
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (SaleDelivery.Id > 0 && SaleDelivery.Status > SaleDeliveryStatus.Pending && SaleDelivery.Status < SaleDeliveryStatus.Completed)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (SaleDelivery.Id > 0 && SaleDelivery.Status >= SaleDeliveryStatus.Pending)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (SaleDelivery.Id > 0)
            {
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
            }
            else //for new
            {
                ShowOptionButton = false;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = false;
                ShowPendingOptionButton = false;
            }
        }

        /// <summary>
        /// Filled by InitializeAsync. Edit mode and SaveAndNew look up the selected warehouse in
        /// this list, the default one for a new record and by WarehouseId otherwise.
        /// </summary>
        private List<Warehouse> warehouseList;

        public List<Warehouse> WarehouseList
        {
            get { return warehouseList; }
            set { SetProperty(ref warehouseList, value); }
        }

        private Warehouse selectedWarehouse;

        public Warehouse SelectedWarehouse
        {
            get { return selectedWarehouse; }
            // Copies both the id (0 when cleared) and the object into the record, so the record
            // carries the full warehouse as well as its key.
            set { SetProperty(ref selectedWarehouse, value); SaleDelivery.WarehouseId = selectedWarehouse != null ? selectedWarehouse.Id : 0; SaleDelivery.Warehouse = selectedWarehouse; }
        }

        private List<string> seriesList;

        public List<string> SeriesList
        {
            get { return seriesList; }
            set { SetProperty(ref seriesList, value); }
        }

        private string selectedSeries;

        public string SelectedSeries
        {
            get { return selectedSeries; }
            // The series is stored as the plain string, and null when cleared through
            // OnSeriesChange.
            set { SetProperty(ref selectedSeries, value); SaleDelivery.Series = selectedSeries; }
        }

        private List<MasterGroup> masterGroupsList;

        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        private MasterGroup selectedMasterGroup;

        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // MasterGroupId is nullable, so clearing the selection stores null rather than 0.
                // OnSave relies on that null to decide whether a required master group is missing.
                SaleDelivery.MasterGroupId = selectedMasterGroup?.Id;
                SaleDelivery.MasterGroup = selectedMasterGroup;
            }
        }

        /// <summary>
        /// Resolved once per view model from the platform's DependencyService. OnDownload and
        /// OnFileDownloaded add and remove their handler on this instance.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();


        public SaleDeliveryFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IWarehouseService warehouseService,
            ICustomerService customerService,
            IDialogService dialogService,
            ISettingsService settingService,
            ISaleDeliveryService saleDeliveryService,
            IMasterGroupService masterGroupService,
            IAttachmentService mediaAttachmentService) :
            base(connectionService, navigationService, dialogService, settingService)
        {
            // Starts as a blank record dated today, so the form is usable before InitializeAsync
            // runs. Its setter already sets the buttons for a new record.
            SaleDelivery = new SaleDelivery
            {
                Date = DateTime.Now.Date,
            };
            // Guarantees a non-null details collection. OnSave, the detail callback and the delete
            // handler all index into or add to it without null checks.
            SaleDelivery.SaleDeliveryDetails = SaleDelivery.SaleDeliveryDetails ?? new ObservableCollection<SaleDeliveryDetail>();
            _saleDeliveryService = saleDeliveryService;
            _masterGroupService = masterGroupService;
            _warehouseService = warehouseService;
            _customerService = customerService;
            _mediaAttachmentService = mediaAttachmentService;
        }

        /// <summary>
        /// The command parameter is either a bare action name or a Tuple of action name and extra
        /// object. The extra object is passed on to OnSave, where it is used as the popup for
        /// out-of-stock and credit-limit confirmations. Any other parameter type fails the cast.
        /// </summary>
        public ICommand SaveCommand => new Command<object>((obj) =>
        {
            if (obj is string)
            {
                OnSave((string)obj);
            }
            else
            {
                var data = (Tuple<string, object>)obj;
                OnSave(data.Item1, data.Item2);
            }
        });

        public ICommand TakeCommand => new Command(OnPictureTake);

        public ICommand PickCommand => new Command(OnPicturePick);

        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);

        public ICommand DownloadCommand => new Command<object>(OnDownload);

        #region# for detail
        public ICommand SaleDeliveryDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnSaleDeliveryDetail);
        /// <summary>
        /// Opens the detail editor for a tapped row, or for a new line when called with null. Only
        /// "Record" taps act, so header and footer taps are ignored, and nothing happens while the
        /// form is read-only.
        /// </summary>
        private async void OnSaleDeliveryDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            if (Detail == null || Detail.ItemType.ToString() == "Record")
            {
                if (!IsEnabled)
                {
                    return;
                }

                using (var dlg = _dialogService.Loading("Loading"))
                {
                    dlg.Show();
                    IsBusy = true;
                    // Passes the tapped detail (null when adding) and the current warehouse id (0
                    // when none is selected) to the detail page, which can use them for stock
                    // lookups.
                    var param = new Tuple<SaleDeliveryDetail, int?>((SaleDeliveryDetail)Detail?.ItemData, SelectedWarehouse != null ? SelectedWarehouse.Id : 0);

                    await _navigationService.NavigateToAsync<SaleDeliveryDetailFormViewModel>(param);

                    // Subscribes only after navigation, and the callback unsubscribes itself
                    // first. Each opening of the editor therefore accepts exactly one returned
                    // detail, and repeated taps don't pile up handlers.
                    MessagingCenter.Subscribe<SaleDeliveryDetailFormViewModel, SaleDeliveryDetail>(this, MessagingConstants.UpdateSaleDeliveryDetailList,
                    async (sender, arg) =>
                    {
                        MessagingCenter.Unsubscribe<SaleDeliveryDetailFormViewModel, SaleDeliveryDetail>(this, MessagingConstants.UpdateSaleDeliveryDetailList);
                        await _navigationService.NavigateBackAsync();

                        // Matches on the detail's own Guid rather than its index or Id, so edited
                        // lines replace their old copy and new unsaved lines, which have no server
                        // Id yet, are simply appended.
                        var saleDeliveryDetail = SaleDelivery.SaleDeliveryDetails?.ToList().Find(a => a.SaleDeliveryDetialGuid == arg.SaleDeliveryDetialGuid);

                        if (saleDeliveryDetail != null)
                        {
                            SaleDelivery.SaleDeliveryDetails.Remove(saleDeliveryDetail);
                        }
                        // Builds the quantity label with two decimals for fractional units and
                        // none otherwise, using decimal.Round's default banker's rounding. For
                        // example, 3.456 with a fractional unit becomes "3.46 " plus the symbol,
                        // and 2.5 with a whole unit becomes "2 " plus the symbol. A null quantity
                        // shows as 0.
                        arg.MyQuantity = decimal.Round((arg.Quantity.HasValue ? arg.Quantity.Value : 0), arg.Product.FractionalUnit ? 2 : 0).ToString() + " " + arg.Product.Symbol;
                        SaleDelivery.SaleDeliveryDetails.Add(arg);
                        // After an add the collection is never empty here, so this always sets the
                        // non-red colour and clears any earlier empty-details warning.
                        SaleDeliveryDetailButtonBorderColor = SaleDelivery.SaleDeliveryDetails.Any() ? "#4cc4ff" : "Red";
                    });

                    IsBusy = false;
                    dlg.Hide();
                }
            }
        }
        #endregion

        #region for action sheet options
        public ICommand CancelCommand => new Command(OnCancelSaleDelivery);

        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);

        public ICommand PDFCommand => new Command(OnPDFSaleDelivery);

        public ICommand SendCommand => new Command(OnSendSaleDelivery);

        public ICommand CopySaleDeleiveryCommand => new Command(OnCopySaleDelivery);

        public ICommand OpenReviseCommand => new Command(OnOpenReviseSaleDelivery);

        public ICommand CreateSaleInvoiceCommand => new Command(OnCreateSaleInvoice);

        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);

        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);

        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);

        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        /// <summary>
        /// Shows an action sheet matching the same Id/Status cases as ShowActionButtons. Revise
        /// mode comes first, so after OnOpenReviseSaleDelivery the only choice is to submit the
        /// revision. The obj parameter is forwarded to OnSave, which uses it as the confirmation
        /// popup.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (ShowReviseButton)
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");

                // Revise mode offers only Revise. The obj forwarded here is the popup OnSave needs
                // if the server reports stock or credit problems.
                if (action == "Cancel") { } else if (action == "Revise") { OnSave("Revise", obj); }
            }
            else if (SaleDelivery.Id > 0 &&
                (SaleDelivery.Status == SaleDeliveryStatus.Void || SaleDelivery.Status == SaleDeliveryStatus.Invoiced))
            {
                // Void and Invoiced records can only be copied, exported or sent, which matches
                // the read-only button set.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy",
                "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel": break;
                    case "Copy": OnCopySaleDelivery(); break;
                    case "Download PDF": OnPDFSaleDelivery(); break;
                    case "Send": OnSendSaleDelivery(); break;
                }
            }
            else if (SaleDelivery.Id > 0 && SaleDelivery.Status > SaleDeliveryStatus.Pending && SaleDelivery.Status < SaleDeliveryStatus.Completed)
            {
                // Approved-range records can be revised, voided or invoiced but not saved
                // directly, because their edits go through Revise instead.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise",
                "Void", "Create Sale Invoice", "Copy", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel": break;
                    case "Revise": OnOpenReviseSaleDelivery(); break;
                    case "Void": OnMarkAsVoid(); break;
                    case "Create Sale Invoice": OnCreateSaleInvoice(); break;
                    case "Copy": OnCopySaleDelivery(); break;
                    case "Download PDF": OnPDFSaleDelivery(); break;
                    case "Send": OnSendSaleDelivery(); break;
                }
            }
            else if (SaleDelivery.Id > 0 && SaleDelivery.Status >= SaleDeliveryStatus.Pending)
            {
                // The Pending-and-above editable case. It offers approval but no Pending entry,
                // since the record is already there or beyond it.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                                   "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");


                switch (action)
                {
                    case "Cancel": break;
                    case "Save And Close": OnSave("SaveAndClose", obj); break;
                    case "Save And New": OnSave("SaveAndNew", obj); break;
                    case "Save And Continue Edit": OnSave("SaveAndContinue", obj); break;
                    case "Save And Approve": OnSave("SaveAndApprove", obj); break;
                    case "Approve": OnMarkAsApproved(obj); break;
                    case "Copy": OnCopySaleDelivery(); break;
                    case "Download PDF": OnPDFSaleDelivery(); break;
                    case "Send": OnSendSaleDelivery(); break;
                }
            }
            else if (SaleDelivery.Id > 0)
            {
                // Saved records below Pending also get a Pending entry, which calls the service
                // directly without saving the current edits first.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                                   "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");


                switch (action)
                {
                    case "Cancel": break;
                    case "Save And Close": OnSave("SaveAndClose", obj); break;
                    case "Save And New": OnSave("SaveAndNew", obj); break;
                    case "Save And Continue Edit": OnSave("SaveAndContinue", obj); break;
                    case "Save And Approve": OnSave("SaveAndApprove", obj); break;
                    case "Pending": OnMarkAsPending(); break;
                    case "Approve": OnMarkAsApproved(obj); break;
                    case "Copy": OnCopySaleDelivery(); break;
                    case "Download PDF": OnPDFSaleDelivery(); break;
                    case "Send": OnSendSaleDelivery(); break;
                }
            }
            else //for new
            {
                // New records can only be saved in one of the four ways, since copy, PDF and send
                // all need a server Id.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                                   "Save And New", "Save And Continue Edit", "Save And Approve");

                switch (action)
                {
                    case "Cancel": break;
                    case "Save And Close": OnSave("SaveAndClose", obj); break;
                    case "Save And New": OnSave("SaveAndNew", obj); break;
                    case "Save And Continue Edit": OnSave("SaveAndContinue", obj); break;
                    case "Save And Approve": OnSave("SaveAndApprove", obj); break;
                }
            }
        }

        #endregion

        #region  action sheet options handling
        /// <summary>
        /// Leaves the form without saving. The loading dialog is disposed once navigation back
        /// completes.
        /// </summary>
        private async void OnCancelSaleDelivery()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Saving Sale Delievery logic
        /// </summary>
        private async void OnSave(string action, object obj = null)
        {
            // Takes over the loader and IsBusy. Every branch below must hide the loader and clear
            // IsBusy itself, including the early returns in the popup paths.
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;

            bool requiredValidationFlag = false;

            // Runs the header validation and the line validation before the checks below. Both
            // therefore mark their errors on screen even when the master-group check is the one
            // that stops the save.
            var valueOne = SaleDelivery.ValidateProperties();

            requiredValidationFlag = ValidateSaleDeliveryDetail();

            MasterGroupValidateToggle = false;
            // A required master group is checked before anything else. When it is missing, the
            // toggle shows its error, no service call is made, and the header and line results are
            // ignored.
            if (MasterGroupEnable && IsMasterGroupRequired && SaleDelivery.MasterGroupId == null)
            {
                MasterGroupValidateToggle = true;
                dlg.Hide();
                IsBusy = false;
            }
            else if ((valueOne && requiredValidationFlag) && SaleDelivery.SaleDeliveryDetails.Any())
            {
                // Starts as an empty response, so an action name not listed below falls through to
                // the error branch with whatever status an empty model carries.
                var response = new ResponseModel<SaleDelivery>();

                switch (action)
                {
                    case "SaveAndClose":
                    case "SaveAndNew":
                    case "SaveAndContinue":
                        // The three plain save variants share one call. Id 0 means the record was
                        // never stored, so it is added; anything else is edited.
                        if (SaleDelivery.Id > 0)
                        {
                            response = await _saleDeliveryService.EditSaleDelivery(SaleDelivery);
                        }
                        else
                        {
                            response = await _saleDeliveryService.AddSaleDelivery(SaleDelivery);
                        }
                        break;
                    case "SaveAndApprove":
                        if (SaleDelivery.Id > 0)
                        {
                            // The approve calls take AllowOutOfStock, which is false on a first
                            // attempt and true only after the user accepts the out-of-stock popup.
                            response = await _saleDeliveryService.UpdateAndApproveSaleDelivery(SaleDelivery, AllowOutOfStock);
                        }
                        else
                        {
                            response = await _saleDeliveryService.AddAndApproveSaleDelivery(SaleDelivery, AllowOutOfStock);
                        }
                        break;
                    case "Revise":
                        response = await _saleDeliveryService.ReviseSaleDelivery(SaleDelivery, AllowOutOfStock);
                        break;
                }

                // Both 200 and 201 count as success, because add and edit endpoints may answer
                // with either.
                if (response.StatusCode == System.Net.HttpStatusCode.Created ||
                    response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    IsBusy = false;
                    AllowOutOfStock = false;
                    AllowOutOfStock = false;
                    switch (action)
                    {
                        case "SaveAndClose":
                            // The message name depends on the record's Id at send time, which add
                            // responses don't change here. A new record therefore announces
                            // AddSaleDelivery, while an existing one announces UpdateSaleDelivery.
                            MessagingCenter.Send(this, SaleDelivery.Id > 0 ? "UpdateSaleDelivery" : "AddSaleDelivery", response?.Model);
                            await _navigationService.NavigateToAsync<SaleDeliveryListViewModel>();
                            break;
                        case "SaveAndNew":
                            MessagingCenter.Send(this, SaleDelivery.Id > 0 ? "UpdateSaleDelivery" : "AddSaleDelivery", response?.Model);
                            SaleDelivery.SaleDeliveryDetails.Clear();
                            // The initializer reads the old record's details before the property
                            // is replaced. The new record therefore reuses the same collection
                            // instance, now empty after Clear, instead of getting a new one.
                            SaleDelivery = new SaleDelivery { Date = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting, SaleDeliveryDetails = SaleDelivery.SaleDeliveryDetails ?? new ObservableCollection<SaleDeliveryDetail>() };
                            // Clearing the pickers after the record swap writes CustomerId 0 and a
                            // null MasterGroupId into the new record through the selection
                            // setters.
                            SelectedCustomer = null;
                            SelectedMasterGroup = null;
                            CustomerList = (await _customerService.GetAllCustomers(null))?.ModelList.ToObservableCollection();
                            if (WarehouseList != null && WarehouseList.Count > 0)
                            {
                                SelectedWarehouse = WarehouseList.Find(x => x.IsDefault);
                                // More than one warehouse is needed to show the picker here. With
                                // a single warehouse, the default is selected silently.
                                ShowWarehouse = WarehouseList.Count > 1;
                            }

                            SaleDelivery.SaleDeliveryDetails = SaleDelivery.SaleDeliveryDetails ?? new ObservableCollection<SaleDeliveryDetail>();

                            // The new record has no attachments, so the attachment area collapses
                            // to zero height.
                            Height = 0;
                            ShowActionButtons();
                            break;
                        case "SaveAndContinue":
                            MessagingCenter.Send(this, SaleDelivery.Id > 0 ? "UpdateSaleDelivery" : "AddSaleDelivery", response?.Model);
                            PageTitle = "Edit Sale Delivery";
                            // Keeps the date entered on the form. The server's model replaces the
                            // whole record on the next line, and the date is then written back
                            // over whatever the model carries.
                            var saleDeliveryDate = SaleDelivery.Date;
                            SaleDelivery = response.Model;
                            SaleDelivery.Date = saleDeliveryDate;
                            _dialogService.ShowToast("Record has been saved successfully");
                            SaleDelivery.SaleDeliveryDetails = SaleDelivery.SaleDeliveryDetails ?? new ObservableCollection<SaleDeliveryDetail>();
                            foreach (var item in SaleDelivery.SaleDeliveryDetails)
                            {
                                // Labels from the server lack MyQuantity, so it is rebuilt with
                                // the same rounding rule as the detail callback. The border colour
                                // is set inside the loop, so it only changes when at least one
                                // line exists.
                                item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : 0), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                                SaleDeliveryDetailButtonBorderColor = SaleDelivery.SaleDeliveryDetails.Any() ? "#4cc4ff" : "Red";
                            }
                            // The record now has a server Id, so the buttons move from the "new"
                            // set to the saved set that matches the returned status.
                            ShowActionButtons();
                            break;
                        case "SaveAndApprove":
                            MessagingCenter.Send(this, SaleDelivery.Id > 0 ? "UpdateSaleDelivery" : "AddSaleDelivery", response?.Model);
                            // Copies the returned status into the current record before leaving,
                            // so any binding to this object shows the approved state.
                            SaleDelivery.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "Revise":
                            MessagingCenter.Send(this, "ReviseSaleDelivery", response?.Model);
                            SaleDelivery.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                    }

                    dlg.Hide();
                }
                else
                {
                    dlg.Hide();
                    IsBusy = false;

                    // Recognises an out-of-stock failure by a text fragment in the raw error JSON,
                    // then deserialises that JSON into the list of short items shown in the popup
                    // grid.
                    if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                    {
                        OutOfStockErrorModel outOfStockErrorModel = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                        ConfirmationPopupTitle = "Quantity is out of stock";
                        ShowConfirmationPopupGrid = true;
                        ShowConfirmationPopupContent = false;
                        ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                        OutOfStockItems = outOfStockErrorModel.List.ToList();
                        foreach (var item in OutOfStockItems)
                        {
                            // Reduces each message to just the available quantity. For example,
                            // "Out of stock, Widget available quantity is 4" becomes "4", because
                            // the product name already appears in its own column.
                            item.Message = item.Message.Replace($"Out of stock, {item.ProductName} available quantity is ", "");
                        }
                        // Here obj is the SfPopupLayout that came through SaveCommand's tuple or
                        // the action sheet, or that an accepted popup's retry kept; without one
                        // the title is shown as a toast instead. Accepting retries the action that
                        // failed, Revise or SaveAndApprove, with AllowOutOfStock set.
                        SfPopupLayout popup = obj as SfPopupLayout;
                        if (popup == null)
                        {
                            _dialogService.ShowToast(ConfirmationPopupTitle);
                            return;
                        }
                        if (action == "Revise")
                            popup.PopupView.AcceptCommand = new Command(() => OnConfirmReviseAllowStock(popup));
                        else
                            popup.PopupView.AcceptCommand = new Command(() => OnConfirmSaveAndApproveAllowStock(popup));
                        popup.PopupView.IsFullScreen = true;
                        popup.Show();
                    }
                    else if (response.ResponseError != null && response.ResponseError.Contains("greater than customer credit limit"))
                    {
                        // A credit-limit failure shows the server message as text instead of a
                        // grid, and its accept command retries the approval path.
                        ConfirmationPopupTitle = "Out Of Credit Limit";
                        ConfirmationPopupContent = $"{response.ResponseError} Are you sure to continue?";
                        ShowConfirmationPopupGrid = false;
                        ShowConfirmationPopupContent = true;
                        SfPopupLayout popup = obj as SfPopupLayout;
                        if (popup == null)
                        {
                            _dialogService.ShowToast(ConfirmationPopupTitle);
                            return;
                        }
                        popup.PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowCreditLimit);
                        popup.PopupView.IsFullScreen = true;
                        popup.Show();
                    }
                    else if (response.ResponseError != null || response.Errors != null)
                    {
                        // Any other failure shows the server text, or the validation errors joined
                        // with commas when there is no raw text. A failure with neither shows
                        // nothing.
                        _dialogService.ShowToast(response.ResponseError != null
                                            ? response.ResponseError
                                            : string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                // The validation failed or there were no lines. The red border flags an empty
                // list, while line-level and header errors were already marked by the validators
                // above.
                SaleDeliveryDetailButtonBorderColor = SaleDelivery.SaleDeliveryDetails.Any() ? "#4cc4ff" : "Red";
                dlg.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks every detail line without stopping at the first failure, so each invalid line
        /// gets its red border and error text. Each line's markers are reset first, so lines fixed
        /// since the last attempt lose their old highlight. It returns true for an empty list.
        /// </summary>
        private Boolean ValidateSaleDeliveryDetail()
        {
            var valueOne = true;
            foreach (SaleDeliveryDetail saleDeliveryDetail in SaleDelivery.SaleDeliveryDetails)
            {
                saleDeliveryDetail.BorderColor = "Transparent";
                saleDeliveryDetail.DisplayError = false;

                if (!saleDeliveryDetail.ValidateProperties())
                {
                    saleDeliveryDetail.BorderColor = "Red";
                    saleDeliveryDetail.DisplayError = true;
                    valueOne = false;
                }
            }

            return valueOne;
        }

        #region#for search and picker changes
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // The autocomplete reports empty text when the user erases the name. Clearing the
            // selection then writes CustomerId 0 into the record through the setter.
            if (e.Value == "")
                SelectedCustomer = null;
        }

        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Searches customers on the server with the typed text and replaces the whole
            // suggestion list, so the list holds only what the last search returned.
            CustomerList = (await _customerService.GetAllCustomers(null, e?.Value))?.ModelList.ToObservableCollection();
        }

        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleDeliveryDetail);

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        /// <summary>
        /// Remembers which row was swiped so the delete command, whose own parameter is ignored,
        /// knows which line to remove.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = e.ItemIndex;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        public ICommand TakeAttachment => new Command(OnTakeAttachment);

        private async void OnDeleteSaleDeliveryDetail(object obj)
        {
            // Deletes only for a swiped row on an editable form. A missing swipe and a read-only
            // form both get the same status-based message instead.
            if (ItemIndex != -1 && IsEnabled)
            {
                // Removes the line locally only. The change reaches the server on the next save.
                var saleDeliveryDetail = SaleDelivery.SaleDeliveryDetails[ItemIndex];
                if (saleDeliveryDetail != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SaleDelivery.SaleDeliveryDetails.Remove(saleDeliveryDetail);

                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + EnumHelper.GetDescription(SaleDelivery.Status) + " transactions");
            }
        }

        /// <summary>
        /// Deletes the attachment on the server first. It is removed from the local list only when
        /// the server answers 204, and any other status is reported as the attachment being in use.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;

                if (attachment != null)
                {
                    dlg.Show();
                    var resultResponse = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (resultResponse.StatusCode == System.Net.HttpStatusCode.NoContent)
                    {
                        SaleDelivery.Attachments.Remove(attachment);

                        _dialogService.ShowToast("Attachment has been deleted successfully.");

                        // Resizes the attachment area from the new count, so the list shrinks
                        // right after each removal.
                        Height = SetHieghtRequest(SaleDelivery.Attachments.Count);
                    }
                    else
                    {
                        _dialogService.ShowToast("Unable to delete, data is in use.");
                    }
                    dlg.Hide();
                }
            }
        }

        private async void OnDownload(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    // Removing before adding keeps a single handler even after repeated taps.
                    // OnFileDownloaded also removes itself once one download finishes.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    // Builds the download URL from the server address, company and branch settings
                    // and the attachment Id, and passes the JWT token for the request. The
                    // attachment's name is used as the saved file name.
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + String.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id.ToString(), attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        private async void OnPictureTake()
        {
            try
            {
                // Stops with a dialog when the device has no camera or cannot take photos, before
                // any capture UI opens.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

                // Captures from the front camera at 75% JPEG quality, limited to 2000 pixels on
                // the longest side, and also saves the photo to the device album.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DordaRen",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });

                if (file == null)
                    return;

                StreamPart imageStreamPart = null;
                var stream = file.GetStream();

                imageStreamPart = new StreamPart(stream, System.IO.Path.GetFileName(file.Path));

                if (stream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // Uploads only files up to 5242880 bytes, that is 5 × 1024 × 1024, which
                        // matches the 5 MB in the toast. Larger photos are rejected without a
                        // server call.
                        if (stream.Length <= 5242880)
                        {
                            var result = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = SaleDelivery != null ? SaleDelivery.Id : 0,
                                Source = "SaleDelivery",
                                Files = new List<StreamPart> { imageStreamPart }
                            });

                            if (result.StatusCode == System.Net.HttpStatusCode.Created || result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                // Every returned file becomes a local attachment named after the
                                // last segment of its server path, and the list height is
                                // recomputed for each added item.
                                SaleDelivery.Attachments = SaleDelivery.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var data in result.ModelList)
                                {
                                    var isAttachment = new Attachment
                                    {
                                        Id = data != null ? data.Id : 0,
                                        SourceId = SaleDelivery?.Id,
                                        Source = "SaleDelivery",
                                        Path = data.Path,
                                        Name = System.IO.Path.GetFileName(data.Path),
                                    };

                                    SaleDelivery.Attachments.Add(isAttachment);

                                    Height = SetHieghtRequest(SaleDelivery.Attachments.Count);
                                }
                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }

                file.Dispose();
            }
            catch (Exception ex)
            {
                // Only storage-permission failures are shown to the user. Any other exception from
                // capture or upload ends the method without a message.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs once per download. It removes itself and reports success or failure from the
        /// FileSaved flag.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
            {
                _dialogService.ShowToast("File downloaded.");
            }
            else
            {
                _dialogService.ShowToast("Error while downloading the file.");
            }
        }

        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }

                // Picks an existing photo resized to the plugin's Medium size. Unlike capture, the
                // original file name is also sent with the upload.
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (file == null)
                    return;

                StreamPart imageStreamPart = null;
                var stream = file.GetStream();

                imageStreamPart = new StreamPart(stream, System.IO.Path.GetFileName(file.Path));

                if (imageStreamPart != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // Uses the same 5 MB limit as capture, checked on the picked stream before
                        // upload.
                        if (stream.Length <= 5242880)
                        {
                            var result = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = SaleDelivery != null ? SaleDelivery.Id : 0,
                                Name = System.IO.Path.GetFileName(file.Path),
                                Source = "SaleDelivery",
                                Files = new List<StreamPart> { imageStreamPart }
                            });

                            if (result.StatusCode == System.Net.HttpStatusCode.Created || result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                SaleDelivery.Attachments = SaleDelivery.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var data in result.ModelList)
                                {
                                    var isAttachment = new Attachment
                                    {
                                        Id = data != null ? data.Id : 0,
                                        SourceId = SaleDelivery?.Id,
                                        Source = "SaleDelivery",
                                        Path = data.Path,
                                        Name = System.IO.Path.GetFileName(data.Path),
                                    };

                                    SaleDelivery.Attachments.Add(isAttachment);

                                }
                                // Here the height is recomputed once after all returned files are
                                // added, not once per file.
                                Height = SetHieghtRequest(SaleDelivery.Attachments.Count);

                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }

                file.Dispose();
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        /// <summary>
        /// Clearing the series text clears the selection, which writes null into the record's
        /// Series.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedSeries = null;
        }

        public ICommand WarehouseChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(warehouseChange);
        private void warehouseChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Clearing the warehouse text clears the selection, which sets the record's
            // WarehouseId to 0 and its Warehouse to null.
            if (e.Value == "")
                SelectedWarehouse = null;
        }
        #endregion

        #region#for intialize
        /// <summary>
        /// Loads lookup lists and, when data carries an existing record, turns the form into edit
        /// or read-only mode. A null data argument leaves the blank record from the constructor and
        /// the "Add" title.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                PageTitle = "Add Sale Delivery";
                IsEnabled = true;
                IsCustomerEnabled = true;
                Height = 0;
                // Warehouses, customers and series load one after another. A failed call leaves
                // its list null, and the later null checks then skip defaulting.
                var WarehouseData = await _warehouseService.GetWarehouses();
                WarehouseList = WarehouseData?.ModelList;

                CustomerList = (await _customerService.GetAllCustomers(null))?.ModelList.ToObservableCollection();
                var SeriesData = await _saleDeliveryService.GetSeries();
                SeriesList = SeriesData?.ModelList;

                if (WarehouseList != null && WarehouseList.Count > 0)
                {
                    SelectedWarehouse = WarehouseList.Find(x => x.IsDefault);
                    // The warehouse picker is shown whenever at least one warehouse exists, and
                    // the default warehouse is preselected.
                    ShowWarehouse = WarehouseList.Count > 0;
                }



                // Master groups load only when the feature is enabled, which is why the edit
                // lookup below repeats the same check.
                if (MasterGroupEnable)
                {
                    var MasterGroupListResult = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = MasterGroupListResult?.ModelList;
                }

                if (data != null)
                {
                    PageTitle = "Edit Sale Delivery";
                    ShowEntry = true;
                    // Fetches the full record by the passed one. If the call returns no model, the
                    // passed object itself is used.
                    var resultPosOrderResult = await _saleDeliveryService.GetSaleDeliveryById((SaleDelivery)data);
                    SaleDelivery = resultPosOrderResult?.Model ?? (SaleDelivery)data;

                    // The customer search list may not contain this record's customer. A minimal
                    // entry built from the record's own customer data is added so the selection
                    // lookup below can find it.
                    if (CustomerList?.Any(a => a.Id == SaleDelivery?.CustomerId) != true)
                        CustomerList.Add(new Customer
                        {
                            Id = SaleDelivery.CustomerId,
                            CurrencyCode = SaleDelivery.Customer.CurrencyCode,
                            CurrencySymbol = SaleDelivery.Customer.CurrencySymbol,
                            Name = SaleDelivery.Customer.Name,
                        });

                    // Approved and later statuses open read-only: fields and the customer picker
                    // are disabled and the title drops "Edit".
                    if (SaleDelivery.Status >= SaleDeliveryStatus.Approved)
                    {
                        PageTitle = "Sale Delivery";
                        IsEnabled = false;
                        IsCustomerEnabled = false;
                    }

                    // Selecting the customer writes the id back into the record, which here is the
                    // same id the lookup matched.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == SaleDelivery?.CustomerId);

                    if (MasterGroupEnable && SaleDelivery?.MasterGroupId != null)
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == SaleDelivery?.MasterGroupId);
                    if (SaleDelivery?.WarehouseId != null)
                        SelectedWarehouse = WarehouseList.Find(a => a.Id == SaleDelivery?.WarehouseId);

                    // Builds each line's quantity label, because records loaded from the server
                    // carry the quantity but not the display string.
                    foreach (var item in SaleDelivery.SaleDeliveryDetails)
                    {
                        item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : 0), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                    }

                    // Sizes the attachment area for the loaded attachments, with 0 when the record
                    // has none.
                    Height = SetHieghtRequest(SaleDelivery.Attachments?.Count ?? 0);
                }
            }
        }

        private void GetImageStream(Attachment item)
        {
            // Builds a relative GET for an attachment's document by Id and sends it through the
            // shared client.
            var uri = new Uri("/api/mobile/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            var response = client.SendAsync(request);
        }
        #endregion
        #endregion

        #region send or download sale delivery related methods

        /// <summary>
        /// Turns the form into a new record that reuses the current record's content. Populate
        /// fills it, and the copy starts with today's date and the currency setting as initial
        /// values.
        /// </summary>
        private async void OnCopySaleDelivery()
        {

            var dialog = _dialogService.Loading("Loading");
            // Waits one second before showing the loader.
            await Task.Delay(1000);
            dialog.Show();

            IsBusy = false;

            PageTitle = "Add Sale Delivery";
            var copiedSaleDelivery = new SaleDelivery()
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            copiedSaleDelivery.Populate(SaleDelivery);
            // Assigning the copy recomputes the buttons from its Id and Status.
            SaleDelivery = copiedSaleDelivery;
            IsEnabled = true;
            IsCustomerEnabled = true;
            // Reloads the series list for the new document.
            var SeriesData = await _saleDeliveryService.GetSeries();
            SeriesList = SeriesData?.ModelList;
            SaleDelivery.SaleDeliveryDetails = SaleDelivery.SaleDeliveryDetails ?? new ObservableCollection<SaleDeliveryDetail>();
            foreach (var item in SaleDelivery.SaleDeliveryDetails)
            {
                item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : 0), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                SaleDeliveryDetailButtonBorderColor = SaleDelivery.SaleDeliveryDetails.Any() ? "#4cc4ff" : "Red";
            }
            // Collapses the attachment area for the new document.
            Height = 0;
            ShowActionButtons();

            dialog.Hide();
        }

        /// <summary>
        /// Approving always goes through OnSave's approve path, so unsaved edits are validated and
        /// stored together with the approval.
        /// </summary>
        private void OnMarkAsApproved(object obj)
        {
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Accept handler of the out-of-stock popup: it retries the approval with stock overrides
        /// allowed and passes the popup on so another failure can reuse it.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            AllowOutOfStock = true;
            AllowOutOfStock = true;
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Accept handler of the credit-limit popup: it retries the approval with the credit limit
        /// overridden.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            AllowCreditLimit = true;
            OnSave("SaveAndApprove", obj);
        }

        private void OnConfirmReviseAllowCreditLimit(object obj)
        {
            AllowCreditLimit = true;
            OnSave("Revise", obj);
        }

        /// <summary>
        /// Accept handler of the out-of-stock popup in revise mode. It sets both overrides and then
        /// retries the revision.
        /// </summary>
        private void OnConfirmReviseAllowStock(object obj)
        {
            AllowOutOfStock = true;
            AllowCreditLimit = true;
            OnSave("Revise", obj);
        }

        /// <summary>
        /// Downloads the server-rendered PDF and saves it through the platform's ISave service. A
        /// null stream just ends the busy state without a message.
        /// </summary>
        private async void OnPDFSaleDelivery()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                Stream stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();

                StreamToMemoryStream.CopyStream(stream, ms);


                // Names the file from the delivery number and customer name, with slashes turned
                // into dashes since a slash would act as a path separator. For example, number
                // "D-7" and customer "A/B" give "SaleDeliveries-D-7-A-B.pdf".
                DependencyService.Get<ISave>().Save("SaleDeliveries-" + SaleDelivery.Number + "-" + SaleDelivery.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same PDF fetch and naming as the download, but hands the file to ISave.Send instead of
        /// saving it.
        /// </summary>
        private async void OnSendSaleDelivery()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                Stream stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                StreamToMemoryStream.CopyStream(stream, ms);

                DependencyService.Get<ISave>().Send("SaleDeliveries-" + SaleDelivery.Number + "-" + SaleDelivery.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms);

                IsBusy = false;
            }
        }

        private async Task<Stream> GetPdfStreamAsync()
        {
            // The PDF route takes company, branch, record Id, a false flag, the A4Small page size
            // and the template Id from settings. It needs a saved record, which is why these
            // options are absent for new records.
            var uri = new Uri(String.Format("/api/{0}/{1}/SaleDeliveries/{2}/Pdf/{3}/{4}/{5}", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, SaleDelivery.Id, false, PageSize.A4Small, _settingsService.SaleDeliveryPdfTemplateId), UriKind.Relative);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            Stream result = null;
            return result = await ReadPdfStreamAsync(client.SendAsync(requestMessage));
        }

        /// <summary>
        /// Only switches the UI into revise mode: the form becomes editable, the customer stays
        /// locked, and the action sheet then offers just Revise, which calls OnSave with "Revise".
        /// Nothing is sent to the server here.
        /// </summary>
        private async void OnOpenReviseSaleDelivery()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();

            IsBusy = false;
            PageTitle = "Revise Sale Delivery";
            IsEnabled = true;
            IsCustomerEnabled = false;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;

            dialog.Hide();
        }

        /// <summary>
        /// Asks the server to create an invoice from this delivery. On success it broadcasts the
        /// returned model and opens the invoice form with it.
        /// </summary>
        private async void OnCreateSaleInvoice()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();

            var response = await _saleDeliveryService.CreateSaleDeliveryFormInvoice(SaleDelivery.Id);

            if (response.StatusCode == System.Net.HttpStatusCode.Created ||
                    response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesReturnFromInvoice", response?.Model);
                await _navigationService.NavigateToAsync<SaleInvoiceFormViewModel>(response?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;

                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null
                                        ? response.ResponseError
                                        : string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Marks the record pending on the server by Id without saving current edits. On success it
        /// updates the local status, broadcasts the record and leaves the page.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();

            var response = await _saleDeliveryService.MarkAsPendingSaleDelivery(SaleDelivery.Id);

            if (response.StatusCode == System.Net.HttpStatusCode.Created ||
                   response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleDelivery.Status = SaleDeliveryStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingSaleDelivery", SaleDelivery);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;

                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null
                                        ? response.ResponseError
                                        : string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Voids the record on the server by Id. On success it sets the local status to Void,
        /// broadcasts it and navigates back, with errors shown as a toast.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();

            var response = await _saleDeliveryService.MarkAsVoidSaleDelivery(SaleDelivery.Id);

            if (response.StatusCode == System.Net.HttpStatusCode.Created ||
                   response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleDelivery.Status = SaleDeliveryStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidSaleDelivery", SaleDelivery);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;

                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null
                                        ? response.ResponseError
                                        : string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Offers camera capture or gallery pick and forwards the command parameter to the pick
        /// path.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");

            switch (action)
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                    OnPicturePick(obj);
                    break;
                case "Upload Document": OnPicturePick(obj); break;
            }
        }

        /// <summary>
        /// Per-attachment menu: the tapped attachment passed as obj goes to either delete or
        /// download.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");

            switch (action)
            {
                case "Delete": OnDeleteAttachment(obj); break;
                case "Download": OnDownload(obj); break;
            }
        }
        #endregion
    }
}
