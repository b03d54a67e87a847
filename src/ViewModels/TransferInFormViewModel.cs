/*
 * Drives a form for creating, editing, approving, revising, voiding and exporting a warehouse
 * transfer-in record held in TransferIn. InitializeAsync loads the warehouse and series lists and,
 * when given a record, reloads and restores it; the selection properties then write each choice
 * straight back into TransferIn. Choosing a transfer-out copies its lines in as details, and
 * single lines come back from the detail page through a one-shot MessagingCenter subscription.
 * OnSave validates, calls the service method for the chosen action, and on success navigates,
 * resets or reloads the form; out-of-stock and credit-limit errors open a popup whose accept
 * button retries with an allow flag set. Every assignment of TransferIn reruns ShowActionButtons,
 * so button visibility always follows the record's Id and Status, and the isPageLoad and ItemIndex
 * fields carry state between handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// The dialog, navigation and settings services, the HTTP client and flags such as IsBusy,
    /// IsEnabled, AllowOutOfStock, AllowCreditLimit and the Show...Button properties are inherited
    /// from ViewModelBase.
    /// </summary>
    public class TransferInFormViewModel : ViewModelBase
    {
        private readonly IWarehouseService _warehouseService;
        private readonly ITransferInService _transferInService;
        /// <summary>
        /// Holds the row index reported by the last swipe (SwipeCommand); OnDeleteTransferInDetail
        /// removes the detail at this index, and -1 blocks deletion.
        /// </summary>
        public int ItemIndex { get; set; }
        private TransferIn transferIn;
        private string transferInDetailButtonBorderColor;
        /// <summary>
        /// The record being edited; it must never be set to null, because the setter calls
        /// ShowActionButtons, which reads its Id and Status at once.
        /// </summary>
        public TransferIn TransferIn
        {
            get { return transferIn; }
            set
            {
                SetProperty(ref transferIn, value);
                // Runs after every assignment, so loading, resetting or replacing the record with
                // a server response also resets which buttons are visible.
                ShowActionButtons();
            }
        }
        /// <summary>
        /// Branches are checked in order and rely on the declaration order of TransferInStatus: a
        /// saved record (Id above 0) whose status lies strictly between Pending and Void gets the
        /// after-approval actions, Void gets copy and print only, and an unsaved record (Id 0) can
        /// only be saved.
        /// </summary>
        private void ShowActionButtons()
        {
            if (TransferIn.Id > 0 && TransferIn.Status > TransferInStatus.Pending && TransferIn.Status < TransferInStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (TransferIn.Id > 0 && TransferIn.Status == TransferInStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (TransferIn.Id > 0 && TransferIn.Status >= TransferInStatus.Pending)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (TransferIn.Id > 0)
            {
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
            }
            else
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
        /// Set to "#4cc4ff" when the record has at least one detail and to "Red" when it has none,
        /// after detail changes and failed saves.
        /// </summary>
        public string TransferInDetailButtonBorderColor
        {
            get { return transferInDetailButtonBorderColor; }
            set { SetProperty(ref transferInDetailButtonBorderColor, value); }
        }
        private List<Warehouse> fromWarehouseList;
        public List<Warehouse> FromWarehouseList
        {
            get { return fromWarehouseList; }
            set { SetProperty(ref fromWarehouseList, value); }
        }
        private Warehouse selectedFromWarehouse;
        public Warehouse SelectedFromWarehouse
        {
            get { return selectedFromWarehouse; }
            set
            {
                SetProperty(ref selectedFromWarehouse, value);
                // Writes the choice through to the record; clearing the selection stores FromId 0
                // and a null From.
                TransferIn.FromId = selectedFromWarehouse != null ? selectedFromWarehouse.Id : 0;
                TransferIn.From = selectedFromWarehouse;
            }
        }
        private List<Warehouse> toWarehouseList;
        public List<Warehouse> ToWarehouseList
        {
            get { return toWarehouseList; }
            set { SetProperty(ref toWarehouseList, value); }
        }
        private Warehouse selectedToWarehouse;
        public Warehouse SelectedToWarehouse
        {
            get { return selectedToWarehouse; }
            set
            {
                SetProperty(ref selectedToWarehouse, value);
                // Same write-through as the source warehouse: a null selection stores ToId 0 and a
                // null To.
                TransferIn.ToId = selectedToWarehouse != null ? selectedToWarehouse.Id : 0;
                TransferIn.To = selectedToWarehouse;
            }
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
            set
            {
                SetProperty(ref selectedSeries, value);
                // The series string is copied onto the record as chosen, including null when the
                // box is cleared.
                TransferIn.Series = selectedSeries;
            }
        }
        private ObservableCollection<TransferOut> transferOutList;
        public ObservableCollection<TransferOut> TransferOutList
        {
            get { return transferOutList; }
            set { SetProperty(ref transferOutList, value); }
        }
        private TransferOut selectedTransferOut;
        public TransferOut SelectedTransferOut
        {
            get { return selectedTransferOut; }
            set
            {
                SetProperty(ref selectedTransferOut, value);
                // Reads the property after SetProperty, so it sees the new value; clearing only
                // drops the navigation object, and TransferOutId keeps its previous value.
                if (SelectedTransferOut != null)
                {
                    TransferIn.TransferOutId = selectedTransferOut.Id;
                    TransferIn.TransferOut = selectedTransferOut;
                }
                else
                {
                    TransferIn.TransferOut = null;
                }
            }
        }
        /// <summary>
        /// Set to true by InitializeAsync just before it restores a saved transfer-out, and reset
        /// to false by getTransferOutDetail at the end of each call, so it suppresses exactly one
        /// reload.
        /// </summary>
        private bool isPageLoad { get; set; }
        public TransferInFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IWarehouseService warehouseService,
            ITransferInService transferInService,
            IDialogService dialogService,
            ISettingsService settingService
           ) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The blank record is created with today's date; assigning it runs ShowActionButtons,
            // which gives a new form its save-only state.
            TransferIn = new TransferIn
            {
                Date = DateTime.Now.Date,
            };
            // Guarantees a detail collection, because the detail, delete and save handlers add to,
            // index and count it without checking for null.
            TransferIn.TransferInDetails = TransferIn.TransferInDetails ?? new ObservableCollection<TransferInDetail>();
            _warehouseService = warehouseService;
            _transferInService = transferInService;
        }

        /// <summary>
        /// The command parameter is either an action name string or a Tuple of action name and an
        /// object (such as the popup layout) that OnSave passes on to the error popup.
        /// </summary>
        public ICommand SaveCommand => new Command<object>(obj =>
        {
            var actionType = obj as string;
            if (actionType != null)
            {
                OnSave(actionType);
            }
            else
            {

                var tupleValue = (Tuple<string, object>)obj;
                OnSave(tupleValue.Item1, tupleValue.Item2);
            }


        });
        public ICommand OpenReviseCommand => new Command(OnOpenReviseTransferIn);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        public ICommand PDFCommand => new Command(OnPDFTransferIn);
        public ICommand SendCommand => new Command(OnSendTransferIn);
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);
        public ICommand CancelCommand => new Command(OnCancelTransferIn);
        public ICommand DeleteCommand => new Command<object>(OnDeleteTransferInDetail);
        /// <summary>
        /// Only records the swiped row's index; deletion reads it later through DeleteCommand.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(e => ItemIndex = e.ItemIndex);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        public ICommand SeriesChangeCommand => new Command<SelectionChangedEventArgs>(OnSeriesChange);
        public ICommand FromWarehouseChangeCommand => new Command<SelectionChangedEventArgs>(fromWarehouseChange);
        public ICommand ToWarehouseChangeCommand => new Command<SelectionChangedEventArgs>(toWarehouseChange);
        /// <summary>
        /// Wraps the async handler so the command can await the transfer-out detail load.
        /// </summary>
        public ICommand TransferOutChangeCommand => new Command<SelectionChangedEventArgs>(async (SelectionChangedEventArgs e) => await OnTransferOutChangeAsync(e));
        public ICommand TransferInDetailCommand => new Command<ItemTappedEventArgs>(OnTransferInDetail);

        /// <summary>
        /// An empty combo text clears the source warehouse; any other change re-queries
        /// transfer-outs using the current source and destination ids, passing null for a side that
        /// is not selected.
        /// </summary>
        private async void fromWarehouseChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedFromWarehouse = null;
            }
            else
            {
                var response = await _transferInService.GetTransferOut(null, SelectedFromWarehouse?.Id, SelectedToWarehouse?.Id);
                // A null response empties the transfer-out list rather than leaving stale entries.
                TransferOutList = response != null ? response.ModelList.ToObservableCollection() : null;
            }
        }

        /// <summary>
        /// Mirror of fromWarehouseChange for the destination side; both filter the same
        /// transfer-out query by both warehouses.
        /// </summary>
        private async void toWarehouseChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedToWarehouse = null;
            }
            else
            {
                var response = await _transferInService.GetTransferOut(null, SelectedFromWarehouse?.Id, SelectedToWarehouse?.Id);
                TransferOutList = response != null ? response.ModelList.ToObservableCollection() : null;
            }
        }

        /// <summary>
        /// Clearing the box clears the selection; otherwise the lines of the already-bound
        /// SelectedTransferOut are loaded into the details.
        /// </summary>
        private async Task OnTransferOutChangeAsync(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTransferOut = null;
            }
            else
            {
                await getTransferOutDetail(SelectedTransferOut.Id);
            }
        }
        /// <summary>
        /// Only the cleared case is handled here; a non-empty value leaves SelectedSeries as it is.
        /// </summary>
        private void OnSeriesChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }
        /// <summary>
        /// A null argument opens the detail page to add a new line; a tap whose ItemType is
        /// "Record" opens that row for editing.
        /// </summary>
        private async void OnTransferInDetail(ItemTappedEventArgs Detail)
        {
            if (Detail?.ItemType.ToString() == "Record" || Detail == null)
            {
                // Only while the form is editable; approved records leave IsEnabled false, so taps
                // do nothing.
                if (IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        TransferInDetail transferInDetail = (TransferInDetail)Detail?.ItemData;
                        if (transferInDetail is null)
                        {
                            transferInDetail = null;
                        }
                        // Passes the detail (null for a new line) with the destination warehouse
                        // id, or 0 when none is selected.
                        var tupleModel = new Tuple<TransferInDetail, int>(transferInDetail, (SelectedToWarehouse != null ? SelectedToWarehouse.Id : 0));
                        await _navigationService.NavigateToAsync<TransferInDetailFormViewModel>(tupleModel);

            // The reply arrives as a message from the detail page; the subscription is made after
            // navigation and a null source accepts any sender of that type.
            MessagingCenter.Subscribe<TransferInDetailFormViewModel, TransferInDetail>(
                this,
                MessagingConstants.UpdateTransferInDetailList,
                async (sender, arg) =>
                {

                    int qty = 1;
                    // Unsubscribes before doing anything else so this handler runs for one message
                    // only; the next tap subscribes again.
                    MessagingCenter.Unsubscribe<TransferInDetailFormViewModel, TransferInDetail>(this, MessagingConstants.UpdateTransferInDetailList);
                        await _navigationService.NavigateBackAsync();
                        // Rows are matched by GUID, so an edited line replaces its old row instead
                        // of being added twice.
                        var existingDetail = TransferIn.TransferInDetails?.ToList().Find(a => a.TransferInDetialGUID == arg.TransferInDetialGUID);
                        if (existingDetail != null)
                        {
                            TransferIn.TransferInDetails.Remove(existingDetail);
                        }
                        // Serial-numbered products with quantity above 1 are split into one row
                        // per serial: quantity 3 with serials "A|B|C" yields three rows of
                        // quantity 1 with serials A, B and C, all sharing the original GUID.
                        if (arg.Product.HasSerialNumber && (arg.Quantity ?? 0) > qty)
                        {
                            // IndexOf must be above 0, so a pipe in the first position does not
                            // count as a separator.
                            if (arg.SerialNumber.IndexOf("|")>0)
                            {
                                var serialNumberArr = arg.SerialNumber.Split('|');
                                if (serialNumberArr.Length>0)
                                {
                                    foreach (var item in serialNumberArr)
                                    {
                                        // Each copy keeps the original line's fields but carries a
                                        // single unit, so NetAmount is set to one unit's
                                        // SalePrice.
                                        TransferInDetail obj = new TransferInDetail
                                        {
                                            BatchId = arg.BatchId,
                                            BranchId = arg.BranchId,
                                            Batch = arg.Batch,
                                            BorderColor = arg.BorderColor,
                                            CompanyId = arg.CompanyId,
                                            CurrencyCode = arg.CurrencyCode,
                                            CurrencySymbol = arg.CurrencySymbol,
                                            Description = arg.Description,
                                            DisplayError = arg.DisplayError,
                                            Id = arg.Id,
                                            MyQuantity = Decimal.Round(Decimal.One, arg.Product.FractionalUnit ? 2 : 0) + " " + arg.Product.Symbol,
                                            NetAmount = arg.SalePrice,
                                            OutQuantity = arg.OutQuantity,
                                            ProductId = arg.ProductId,
                                            Product = arg.Product,
                                            Quantity = qty,
                                            QuantityCalculation = arg.QuantityCalculation,
                                            ReceivedQuantity = arg.ReceivedQuantity,
                                            SalePrice = arg.SalePrice,
                                            SerialNumber = item,
                                            TransferInDetialGUID = arg.TransferInDetialGUID,
                                            TransferOutDetailId = arg.TransferOutDetailId,
                                            TransferInId = arg.TransferInId,
                                        };
                                        TransferIn.TransferInDetails.Add(obj);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // MyQuantity is the quantity rounded to 2 places for fractional units
                            // or 0 otherwise, plus the unit symbol; for example 2.456 of a
                            // fractional product becomes 2.46 followed by the symbol.
                            arg.MyQuantity = Decimal.Round(arg.Quantity ?? Decimal.Zero, arg.Product.FractionalUnit ? 2 : 0) + " " + arg.Product.Symbol;
                            TransferIn.TransferInDetails.Add(arg);
                        }
                    // Recomputed after each change so an empty list turns the details button red.
                    TransferInDetailButtonBorderColor = TransferIn.TransferInDetails.Any() ? "#4cc4ff" : "Red";
                    }, null);
                        // The busy flag and dialog are cleared as soon as the subscription is in
                        // place, not when the reply message arrives.
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the row last swiped, identified by ItemIndex; on a locked form, or with no
        /// swiped row, it only shows a toast asking for a revise.
        /// </summary>
        private async void OnDeleteTransferInDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                var model = TransferIn.TransferInDetails[ItemIndex];
                if (model != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        TransferIn.TransferInDetails.Remove(model);
                        _dialogService.ShowToast("Record deleted.");

                        IsBusy = false;
                        dlg.Hide();
                    }

                }
            }
            else
            {
                _dialogService.ShowToast("Please Revise the transaction to delete the product.");

            }
        }

        /// <summary>
        /// The options offered match the branches of ShowActionButtons; obj is passed to the save
        /// and approve paths so an out-of-stock or credit-limit popup can be shown; choosing Cancel
        /// or dismissing the sheet does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // In revise mode, set by OnOpenReviseTransferIn, the only action is to submit the
            // revision.
            if (ShowReviseButton)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");

                switch (action)
                {
                    case "Cancel":

                        break;
                    case "Revise":
                        OnSave("Revise", obj);
                        break;
                }
            }
            else
            {
                // Approved-range records can be revised, voided, downloaded or sent.
                if (TransferIn.Id > 0 && TransferIn.Status > TransferInStatus.Pending && TransferIn.Status < TransferInStatus.Void)
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Revise", "Void", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":

                            break;
                        case "Revise":
                            OnOpenReviseTransferIn();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Download PDF":
                            OnPDFTransferIn();
                            break;
                        case "Send":
                            OnSendTransferIn();
                            break;
                    }
                }
                else if (TransferIn.Id > 0 && TransferIn.Status == TransferInStatus.Void)
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Download PDF":
                            OnPDFTransferIn();
                            break;
                        case "Send":
                            OnSendTransferIn();
                            break;
                    }
                }
                else if (TransferIn.Id > 0 && TransferIn.Status >= TransferInStatus.Pending)
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":

                            break;
                        case "Save And Close":
                            OnSave("SaveAndClose");
                            break;
                        case "Save And New":
                            OnSave("SaveAndNew");
                            break;
                        case "Save And Continue Edit":
                            OnSave("SaveAndContinue");
                            break;
                        case "Save And Approve":
                            OnSave("SaveAndApprove", obj);
                            break;
                        case "Approve":
                            OnMarkAsApproved(obj);
                            break;
                        case "Download PDF":
                            OnPDFTransferIn();
                            break;
                        case "Send":
                            OnSendTransferIn();
                            break;
                    }
                }
                else if (TransferIn.Id > 0)
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":

                            break;
                        case "Save And Close":
                            OnSave("SaveAndClose");
                            break;
                        case "Save And New":
                            OnSave("SaveAndNew");
                            break;
                        case "Save And Continue Edit":
                            OnSave("SaveAndContinue");
                            break;
                        case "Save And Approve":
                            OnSave("SaveAndApprove", obj);
                            break;
                        case "Pending":
                            OnMarkAsPending();
                            break;
                        case "Approve":
                            OnMarkAsApproved(obj);
                            break;
                        case "Download PDF":
                            OnPDFTransferIn();
                            break;
                        case "Send":
                            OnSendTransferIn();
                            break;
                    }
                }
                else
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                    switch (action)
                    {
                        case "Cancel":

                            break;
                        case "Save And Close":
                            OnSave("SaveAndClose");
                            break;
                        case "Save And New":
                            OnSave("SaveAndNew");
                            break;
                        case "Save And Continue Edit":
                            OnSave("SaveAndContinue");
                            break;
                        case "Save And Approve":
                            OnSave("SaveAndApprove", obj);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the form without saving; nothing on the record is reset.
        /// </summary>
        private async void OnCancelTransferIn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Replaces all detail rows with the lines of the given transfer-out, unless isPageLoad
        /// says an existing record is being restored.
        /// </summary>
        private async Task getTransferOutDetail(int id)
        {
            //isPageLoad stops this from reloading the details when an existing transfer in is opened
            if (!isPageLoad)
            {
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                // An id of 0 or less skips the request but still clears the busy state and dialog.
                if (id > 0)
                {
                    var response = await _transferInService.GetTransferOut(id);
                    // A failed request or a transfer-out with no lines leaves the current rows
                    // untouched.
                    if (response.StatusCode == HttpStatusCode.OK && response.Model.TransferOutDetails.Count > 0)
                    {
                        TransferIn.TransferInDetails.Clear();
                        foreach (var item in response.Model.TransferOutDetails)
                        {
                            var detail = new TransferInDetail();
                            detail.Product = item.Product;
                            detail.ProductId = item.ProductId;
                            detail.QuantityCalculation = item.QuantityCalculation;
                            // OutQuantity and Quantity both start from the sent quantity, so by
                            // default the full amount is received.
                            detail.OutQuantity = item.Quantity;
                            detail.SalePrice = item.SalePrice;
                            detail.NetAmount = item.NetAmount;
                            detail.ReceivedQuantity = item.ReceivedQuantity;
                            detail.SerialNumber = item.SerialNumber;
                            detail.Description = item.Description;
                            detail.Batch = item.Batch;
                            detail.BatchId = item.BatchId;
                            detail.Quantity = item.Quantity;
                            detail.TransferOutDetailId = item.Id;
                            // Reusing the outgoing line's GUID lets a later edit from the detail
                            // page find and replace this row.
                            detail.TransferInDetialGUID = item.TransferOutDetialGUID;
                            detail.MyQuantity = Decimal.Round(detail.Quantity ?? Decimal.Zero, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                            TransferIn.TransferInDetails.Add(detail);
                        }
                        // MessagingCenter matches on sender and argument types, so the
                        // subscription in OnTransferInDetail, which expects a
                        // TransferInDetailFormViewModel and a single detail, does not receive this
                        // message.
                        MessagingCenter.Send(this, MessagingConstants.UpdateTransferInDetailList, TransferIn.TransferInDetails);
                    }
                }
                IsBusy = false;
                dialog.Hide();
            }
            // Cleared on every path, so only the first call after InitializeAsync sets the flag is
            // skipped.
            isPageLoad = false;
        }

        /// <summary>
        /// Validates, sends the action chosen by actionType to the service, then handles the
        /// result; obj is only used to host the error confirmation popup.
        /// </summary>
        private async void OnSave(string actionType, object obj = null)
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            var isDetailValid = false;
            // Row validation runs before the combined check so every row is marked even when the
            // header is invalid and the && would skip it.
            isDetailValid = ValidateTransferInDetails();
            // An empty detail list fails here even though ValidateTransferInDetails returns true
            // for it.
            if (TransferIn.ValidateProperties() && isDetailValid && TransferIn.TransferInDetails.Any())
            {
                ResponseModel<TransferIn> response = new ResponseModel<TransferIn>();
                switch (actionType)
                {
                    case "SaveAndNew":
                    case "SaveAndClose":
                    case "SaveAndContinue":
                        // Id above 0 means the record exists on the server, so it is edited;
                        // otherwise it is added.
                        response = TransferIn.Id > 0 ? await _transferInService.EditTransferIn(TransferIn) : await _transferInService.AddTransferIn(TransferIn);
                        break;
                    case "SaveAndApprove":
                        // AllowOutOfStock is false on the first attempt and true when retried from
                        // the out-of-stock popup.
                        response = TransferIn.Id > 0 ? await _transferInService.UpdateAndApproveTransferIn(TransferIn, AllowOutOfStock) : await _transferInService.AddAndApproveTransferIn(TransferIn, AllowOutOfStock);
                        break;
                    case "Revise":
                        // Revise always targets an existing record and carries the same
                        // out-of-stock allowance.
                        response = await _transferInService.ReviseTransferIn(TransferIn, AllowOutOfStock);
                        break;
                }

                // Both Created and OK count as success, covering add and edit responses.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Cleared so the next save asks for confirmation again.
                    AllowOutOfStock = false;
                    AllowOutOfStock = false;
                    switch (actionType)
                    {
                        case "SaveAndClose":
                            // The message name is chosen before any reassignment, so a new record
                            // still has Id 0 and sends "AddTransferIn".
                            MessagingCenter.Send(this, TransferIn.Id > 0 ? "UpdateTransferIn" : "AddTransferIn", response?.Model);
                            await _navigationService.NavigateToAsync<TransferInListViewModel>();
                            break;
                        case "SaveAndNew":
                            MessagingCenter.Send(this, TransferIn.Id > 0 ? "UpdateTransferIn" : "AddTransferIn", response?.Model);
                            // Starts a fresh record with today's date and the configured currency;
                            // the assignment also reruns ShowActionButtons.
                            TransferIn = new TransferIn { Date = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting };
                            if (ToWarehouseList != null && ToWarehouseList.Count > 0)
                            {
                                SelectedToWarehouse = ToWarehouseList.Find(x => x.IsDefault);
                            }
                            SelectedToWarehouse = null;
                            Height = 0;
                            ShowActionButtons();
                            break;
                        case "SaveAndContinue":
                            MessagingCenter.Send(this, TransferIn.Id > 0 ? "UpdateTransferIn" : "AddTransferIn", response?.Model);
                            PageTitle = "Edit Transfer In";
                            // The date entered on the form is kept instead of the server's;
                            // adopting the response gives the record its Id, so later saves edit
                            // rather than add.
                            var tempDate = TransferIn.Date;
                            TransferIn = response.Model;
                            TransferIn.Date = tempDate;
                            _dialogService.ShowToast("Record has been saved successfully");
                            // Guards against a response without details before the rows are
                            // formatted.
                            TransferIn.TransferInDetails = TransferIn.TransferInDetails ?? new ObservableCollection<TransferInDetail>();
                            foreach (var item in TransferIn.TransferInDetails)
                            {
                                // Rebuilds the quantity display text for each returned row, as
                                // InitializeAsync does for loaded records.
                                item.MyQuantity = Decimal.Round(item.Quantity ?? Decimal.Zero, item.Product.FractionalUnit ? 2 : 0) + " " + item.Product.Symbol;
                                TransferInDetailButtonBorderColor = TransferIn.TransferInDetails.Any() ? "#4cc4ff" : "Red";
                            }
                            ShowActionButtons();
                            break;
                        case "SaveAndApprove":
                            MessagingCenter.Send(this, TransferIn.Id > 0 ? "UpdateTransferIn" : "AddTransferIn", response?.Model);
                            // The approved status is copied onto the current record before leaving
                            // the page.
                            TransferIn.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "Revise":
                            // Revisions use their own message name, distinct from add and update.
                            MessagingCenter.Send(this, "ReviseTransferIn", response?.Model);
                            TransferIn.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                    }

                    dlg.Hide();

                }
                else
                {
                    dlg.Hide();
                    IsBusy = false;
                    // The out-of-stock case is recognised by a substring of the raw JSON error
                    // body, which is then deserialized into the item list. Accepting the popup
                    // repeats the action that failed, Revise or SaveAndApprove, with
                    // AllowOutOfStock set.
                    if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                    {
                        // Each item's message is trimmed to the text after the fixed prefix: for
                        // product "Bolt", "Out of stock, Bolt available quantity is 4" becomes
                        // "4".
                        OutOfStockErrorModel outOfStockErrorModel = Newtonsoft.Json.JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                        ConfirmationPopupTitle = "Quantity is out of stock";
                        // The out-of-stock popup shows the item grid and hides the text content;
                        // the credit-limit popup does the reverse.
                        ShowConfirmationPopupGrid = true;
                        ShowConfirmationPopupContent = false;
                        ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                        OutOfStockItems = outOfStockErrorModel.List.ToList();
                        foreach (var item in OutOfStockItems)
                        {
                            item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                        }
                        // obj is the SfPopupLayout that shows the confirmation, which the retry
                        // from the popup keeps. Without one the title is shown as a toast instead.
                        var popupLayout = obj as SfPopupLayout;
                        if (popupLayout == null)
                        {
                            _dialogService.ShowToast(ConfirmationPopupTitle);
                            return;
                        }
                        // A failed Revise is retried as Revise; any other action is retried as
                        // SaveAndApprove.
                        if (actionType == "Revise")
                            popupLayout.PopupView.AcceptCommand = new Command(() => OnConfirmReviseAllowStock(popupLayout));
                        else
                            popupLayout.PopupView.AcceptCommand = new Command(() => OnConfirmSaveAndApproveAllowStock(popupLayout));
                        // Show(false) opens the popup without relative positioning, filling the
                        // screen.
                        popupLayout.PopupView.IsFullScreen = true;
                        popupLayout.Show(false); // Open the PopupLayout
                    }
                    else if (response.ResponseError != null && response.ResponseError.Contains("greater than customer credit limit"))
                    {
                        // Recognised by a substring of the error text, which is shown in full
                        // followed by the confirmation question.
                        ConfirmationPopupTitle = "Out Of Credit Limit";
                        ConfirmationPopupContent = response.ResponseError + " Are you sure to continue?";
                        ShowConfirmationPopupGrid = false;
                        ShowConfirmationPopupContent = true;
                        var popupLayout = obj as SfPopupLayout;
                        if (popupLayout == null)
                        {
                            _dialogService.ShowToast(ConfirmationPopupTitle);
                            return;
                        }
                        // Accepting retries SaveAndApprove with AllowCreditLimit set.
                        popupLayout.PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowCreditLimit);
                        popupLayout.PopupView.IsFullScreen = true;
                        popupLayout.Show(false); // Open the PopupLayout
                    }
                    else if (response.ResponseError != null || response.Errors != null)
                    {
                        // ResponseError is preferred; otherwise the error list is joined with
                        // commas, so ["A","B"] shows as "A,B".
                        _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));

                    }
                }
            }
            else
            {
                // Invalid input shows no toast; the highlighted rows and, for an empty list, the
                // red details button are the only feedback.
                TransferInDetailButtonBorderColor = TransferIn.TransferInDetails.Any() ? "#4cc4ff" : "Red";

                dlg.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Resets every row's error marking, then marks each row that fails its own validation; it
        /// checks all rows without stopping early and returns true for an empty list.
        /// </summary>
        private bool ValidateTransferInDetails()
        {
            var isValid = true;

            foreach (var vModel in TransferIn.TransferInDetails)
            {
                vModel.BorderColor = "Transparent";
                vModel.DisplayError = false;

                if (!vModel.ValidateProperties())
                {
                    vModel.BorderColor = "Red";
                    vModel.DisplayError = true;
                    isValid = false;
                }
            }
            return isValid;
        }
        /// <summary>
        /// Retries with the out-of-stock allowance and the same popup layout; OnSave clears the
        /// flag again on success.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            this.AllowOutOfStock = true;
            this.AllowOutOfStock = true;
            this.OnSave("SaveAndApprove", obj);
        }
        /// <summary>
        /// Retries with the credit-limit allowance set.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            this.AllowCreditLimit = true;
            this.OnSave("SaveAndApprove", obj);
        }
        /// <summary>
        /// Retries the revision with the out-of-stock allowance set.
        /// </summary>
        private void OnConfirmReviseAllowStock(object obj)
        {
            this.AllowOutOfStock = true;
            this.OnSave("Revise", obj);
        }
        /// <summary>
        /// Downloads the PDF and hands a memory copy to the platform ISave service; for Number 12
        /// from "Main" to "Shop" the file is named "TransferIns-12-Main-Shop.pdf".
        /// </summary>
        private async void OnPDFTransferIn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                // A null stream ends the action with only the busy flag cleared.
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var memoryStream = new MemoryStream();
                stream.CopyStream(memoryStream);
                DependencyService.Get<ISave>().Save("TransferIns-" + TransferIn.Number + "-" + TransferIn.FromWarehouseName + "-" + TransferIn.ToWarehouseName + ".pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same PDF fetch and file name as OnPDFTransferIn, but handed to the platform's Send
        /// instead of Save.
        /// </summary>
        private async void OnSendTransferIn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var memoryStream = new MemoryStream();
                stream.CopyStream(memoryStream);
                DependencyService.Get<ISave>().Send("TransferIns-" + TransferIn.Number + "-" + TransferIn.FromWarehouseName + "-" + TransferIn.ToWarehouseName + ".pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }

        private async Task<Stream> GetPdfStreamAsync()
        {
            // Built as a relative URI from the active company, branch and record Id, so the
            // client's base address supplies the host.
            var uriString = new System.Uri(string.Format("/api/{0}/{1}/TransferIns/{2}/Pdf", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, TransferIn.Id), UriKind.Relative);
            var request = new HttpRequestMessage(HttpMethod.Get, uriString);
            return await ReadPdfStreamAsync(client.SendAsync(request));

        }

        /// <summary>
        /// Switches an approved record into revise mode: editing is enabled, the after-approval and
        /// copy buttons are hidden, and ShowReviseButton makes the options sheet offer only Revise.
        /// </summary>
        private async void OnOpenReviseTransferIn()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Transfer In";
            IsEnabled = true;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// Approving goes through SaveAndApprove, so any edits on the form are saved with the
        /// approval.
        /// </summary>
        private void OnMarkAsApproved(object obj)
        {
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Marks the record pending on the server by Id; on success the local status is updated,
        /// the change is broadcast, and the page closes.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _transferInService.MarkAsPendingTransferIn(TransferIn.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                TransferIn.Status = TransferInStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingTransferIn", TransferIn);

                await _navigationService.NavigateBackAsync();

                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Same flow as OnMarkAsPending but voids the record and broadcasts "MarkAsVoidTransferIn".
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _transferInService.MarkAsVoidTransferIn(TransferIn.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                TransferIn.Status = TransferInStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidTransferIn", TransferIn);

                await _navigationService.NavigateBackAsync();

                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));
                }
            }
        }
        /// <summary>
        /// data is null when adding and the record to edit otherwise; the lookup lists load first
        /// so the edit branch can restore the selections by Id.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Transfer In";
                IsEnabled = true;
                Height = 0;
                // The source list comes from all warehouses and the destination list from
                // GetWarehouses, so the two lists can differ.
                var fromResponse = await _warehouseService.GetAllWarehousesApi();
                FromWarehouseList = fromResponse?.ModelList;
                var toResponse = await _warehouseService.GetWarehouses();
                ToWarehouseList = toResponse?.ModelList;

                var seriesResponse = await _transferInService.GetSeries();
                SeriesList = seriesResponse?.ModelList;
                if (ToWarehouseList != null && ToWarehouseList.Count > 0)
                {
                    // Picks the first destination flagged as default, or null when none is.
                    SelectedToWarehouse = ToWarehouseList.Find(x => x.IsDefault);
                }
                if (SelectedFromWarehouse == null || SelectedToWarehouse == null)
                {
                    // Gives the record an empty transfer-out while either warehouse is still
                    // unset.
                    TransferIn.TransferOut = new TransferOut();
                }

                if (data != null)
                {
                    PageTitle = "Edit Transfer In";
                    ShowEntry = true;
                    var response = await _transferInService.GetTransferIn((TransferIn)data);
                    // Falls back to the passed record when the server returns no model.
                    TransferIn = response?.Model ?? (TransferIn)data;
                    // Approved and later statuses make the form read-only and change the title.
                    if (TransferIn.Status >= TransferInStatus.Approved)
                    {
                        PageTitle = "Transfer In";
                        IsEnabled = false;
                    }
                    if (TransferIn?.FromId != null)
                    {
                        // The setter writes back into the record, so an Id missing from the list
                        // leaves SelectedFromWarehouse null and FromId 0.
                        SelectedFromWarehouse = FromWarehouseList?.Find(a => a.Id == TransferIn?.FromId);
                    }
                    if (TransferIn?.ToId != null)
                    {
                        // Same restore for the destination; a missing Id likewise resets ToId to
                        // 0.
                        SelectedToWarehouse = ToWarehouseList.Find(a => a.Id == TransferIn?.ToId);
                    }

                    if (TransferIn?.TransferOutId != null)
                    {
                        // While this is true, the next getTransferOutDetail call returns without
                        // reloading. That keeps the saved rows from being replaced by the outgoing
                        // transfer's lines. It is set first: the Transfer Out box's change, which
                        // makes that call, follows at once from setting SelectedTransferOut.
                        isPageLoad = true;
                        SelectedTransferOut = TransferIn.TransferOut;
                    }

                    // Builds each loaded row's quantity display from its quantity, rounding and
                    // unit symbol.
                    foreach (var item in TransferIn.TransferInDetails)
                    {
                        item.MyQuantity = Decimal.Round(item.Quantity ?? Decimal.Zero, item.Product.FractionalUnit ? 2 : 0) + " " + item.Product.Symbol;
                    }

                }
            }
        }
    }
}
