/*
 * Drives the add, edit, revise and status screen for one transfer-out document that moves stock
 * between two warehouses. InitializeAsync loads the warehouse and series lists and, when given a
 * document, fetches it from the server. The TransferOut setter recomputes which buttons show, and
 * the warehouse and series setters write straight into the current TransferOut, so that object
 * must exist before any selection is made. Line edits go through a separate detail page whose
 * result comes back over MessagingCenter and is merged by GUID. Saving validates the header and
 * the lines, calls the service for the chosen action, then broadcasts the result and navigates or
 * resets. Out-of-stock and credit-limit refusals open a popup whose accept re-runs the save with
 * the matching allowance set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using LorroTix.Constants;
using Acr.UserDialogs;
using System.IO;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Works on one TransferOut at a time; IsEnabled, IsBusy, PageTitle, Height, AllowOutOfStock
    /// and the confirmation popup properties are inherited from ViewModelBase and are set here to
    /// drive the page.
    /// </summary>
    public class TransferOutPostViewModel : ViewModelBase
    {
        #region Properties

        private readonly ITransferOutService _transferOutService;
        private readonly IWarehouseService _warehouseService;
        /// <summary>
        /// Backing field for TransferOut; the warehouse and series setters write into whichever
        /// object it holds at that moment.
        /// </summary>
        private TransferOut transferOut;

        /// <summary>
        /// Row index of the last swiped line. SwipeCommand sets it and OnDeleteTransferOutDetail
        /// reads it to pick the line to remove; a value of -1 blocks deletion.
        /// </summary>
        public int ItemIndex { get; set; }

        public TransferOut TransferOut
        {
            get => transferOut;
            // Every assignment, including the whole-object swaps after copy, save and load, reruns
            // ShowActionButtons so the buttons follow the new Id and Status.
            set
            {
                SetProperty(ref transferOut, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Sets the six Show* flags from Id and Status, relying on the enum's numeric order:
        /// Pending sits below the approved states and Void above them. Example: Id 12 with Status
        /// Pending skips the first two branches and lands in the third, which shows options, save
        /// and copy/print.
        /// </summary>
        private void ShowActionButtons()
        {
            // Approved
            // Actions : Revise, Void, Copy, Download PDF, Send
            // Buttons : AfterApproved, CopyPrint
            if (TransferOut.Id > 0 && (int)TransferOut.Status > (int)TransferOutStatus.Pending && (int)TransferOut.Status < (int)TransferOutStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            // Approved And Void
            // Actions : Copy, Download PDF, Send
            // Buttons : CopyPrint
            else if (TransferOut.Id > 0 && TransferOut.Status == TransferOutStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (TransferOut.Id > 0 && (int)TransferOut.Status >= (int)TransferOutStatus.Pending)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (TransferOut.Id > 0) 
            {
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
            }
            // New Transfer Out
            else
            {
                // An Id of zero or less means nothing is saved yet, so only Save is shown.
                ShowOptionButton = false;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = false;
                ShowPendingOptionButton = false;
            }               
        }
        /// <summary>
        /// Colour of the lines button: "#4cc4ff" once the document has lines, "Red" when it has
        /// none.
        /// </summary>
        private string transferOutDetailButtonBorderColor;
        public string TransferOutDetailButtonBorderColor
        {
            get => transferOutDetailButtonBorderColor;
            set => SetProperty(ref transferOutDetailButtonBorderColor, value);
        }

        private List<Warehouse> fromWarehouseList;
        public List<Warehouse> FromWarehouseList
        {
            get => fromWarehouseList;
            set => SetProperty(ref fromWarehouseList, value);
        }
        private Warehouse selectedFromWarehouse;
        public Warehouse SelectedFromWarehouse
        {
            get => selectedFromWarehouse;
            set
            {
                SetProperty(ref selectedFromWarehouse, value);
                // Writes the choice into the document; a null choice stores id 0 and a null
                // warehouse.
                TransferOut.FromId = selectedFromWarehouse != null ? selectedFromWarehouse.Id : 0;
                TransferOut.From = selectedFromWarehouse;
            }
        }

        private List<Warehouse> toWarehouseList;
        public List<Warehouse> ToWarehouseList
        {
            get => toWarehouseList;
            set => SetProperty(ref toWarehouseList, value);
        }

        private Warehouse selectedToWarehouse;
        public Warehouse SelectedToWarehouse
        {
            get => selectedToWarehouse;
            set
            {
                SetProperty(ref selectedToWarehouse, value);
                // Same write-through as the from side, so clearing the combo sets ToId to 0.
                TransferOut.ToId = selectedToWarehouse != null ? selectedToWarehouse.Id : 0;
                TransferOut.To = selectedToWarehouse;
            }
        }

        private List<string> seriesList;
        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }
        private string selectedSeries;
        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                SetProperty(ref selectedSeries, value);
                // Mirrors the chosen series into the document; the value is null after the combo
                // is cleared.
                TransferOut.Series = selectedSeries;
            }
        }
        #endregion

        public TransferOutPostViewModel(IConnectionService connectionService, INavigationService navigationService, IWarehouseService warehouseService, ITransferOutService transferOutService, IDialogService dialogService, ISettingsService settingService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The document is created first because the selection setters dereference TransferOut.
            // With no Id set, it falls into the new-document branch of ShowActionButtons.
            TransferOut = new TransferOut { Date = DateTime.Now.Date };
            // Guarantees a line collection so later Add, Remove and Any calls always have a
            // target.
            TransferOut.TransferOutDetails = TransferOut.TransferOutDetails ?? new ObservableCollection<TransferOutDetail>();

            _warehouseService = warehouseService;
            _transferOutService = transferOutService;
        }

        #region Commands
        /// <summary>
        /// The parameter is either an action name such as "SaveAndClose" or a Tuple of an action
        /// name and the popup layout used for stock and credit prompts; any other type fails the
        /// cast.
        /// </summary>
        public ICommand SaveCommand => new Command<object>((obj) =>
        {
            if (obj is string)
            {
                OnSave(obj as string);
            }
            else
            {
                var args = (Tuple<string, object>)obj;
                OnSave(args.Item1, args.Item2);
            }
        });

        /// <summary>
        /// Each command property builds a new Command on every read, so each binding gets its own
        /// instance.
        /// </summary>
        public ICommand OpenReviseCommand => new Command(OnOpenReviseTransferOut);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        

        public ICommand PDFCommand => new Command(OnPDFTransferOut);
        public ICommand SendCommand => new Command(OnSendTransferOut);
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);
        public ICommand CopyTransferOutCommand => new Command(OnCopyTransferOut);
        public ICommand CancelCommand => new Command(OnCancelTransferOut);
        public ICommand DeleteCommand => new Command<object>(OnDeleteTransferOutDetail);
        /// <summary>
        /// Records which row was swiped so that DeleteCommand knows which line to remove.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(e => ItemIndex = e.ItemIndex);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        public ICommand FromWarehouseChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>((e) =>
        {
            // An empty combo value means the user cleared the field; any other value leaves the
            // selection unchanged here.
            if (Equals(e.Value, string.Empty))
            {
                SelectedFromWarehouse = null;
            }
        });
        public ICommand ToWarehouseChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>((e) =>
        {
            if (Equals(e.Value, string.Empty))
            {
                SelectedToWarehouse = null;
            }
        });
        
        public ICommand TransferOutDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnTransferOutDetail);

        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (Equals(e.Value, string.Empty))
            {
                SelectedSeries = null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the line editor for a tapped row, or for a new line when called with null, and
        /// merges the edited line back when the editor replies.
        /// </summary>
        private async void OnTransferOutDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            // A null argument means a new line. For taps, only rows whose ItemType is Record go
            // on; any other list item does nothing.
            if (Detail == null || Detail.ItemType.ToString() == "Record")
            {
                // Read-only documents, those with IsEnabled false such as approved ones, never
                // open the editor.
                if (IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // The editor receives the line, which is null for a new one, and the
                        // from-warehouse id, or 0 when no warehouse is chosen.
                        Tuple<TransferOutDetail, int?> role = new Tuple<TransferOutDetail, int?>((TransferOutDetail)Detail?.ItemData, SelectedFromWarehouse != null ? SelectedFromWarehouse.Id : 0);
                        await _navigationService.NavigateToAsync<TransferOutDetailPostViewModel>(role);

                        // The handler is registered after navigation and unsubscribes itself on
                        // its first call, so each reply from the editor is handled once.
                        MessagingCenter.Subscribe<TransferOutDetailPostViewModel, TransferOutDetail>(this, MessagingConstants.UpdateTransferOutDetailList, async (sender, arg) =>
                        {
                            // qty is the per-line quantity used when a serial-numbered line is
                            // split.
                            int qty = 1;
                            MessagingCenter.Unsubscribe<TransferOutDetailPostViewModel, TransferOutDetail>(this, MessagingConstants.UpdateTransferOutDetailList);

                            await _navigationService.NavigateBackAsync();
                            // Lines are matched by TransferOutDetialGUID, so an edited line
                            // replaces its old copy instead of being added a second time.
                            var item = TransferOut.TransferOutDetails.ToList()?.Find(a => a.TransferOutDetialGUID == arg.TransferOutDetialGUID);
                            if (item != null)
                            {
                                TransferOut.TransferOutDetails.Remove(item);
                            }
                            // A serial-numbered product with a quantity above 1 becomes one line
                            // per serial. Example: quantity 3 with SerialNumber "A|B|C" yields
                            // three lines, each with Quantity 1, its own serial A, B or C, and
                            // MyQuantity "1" plus the unit symbol, all sharing the original GUID.
                            if (arg.Product.HasSerialNumber && arg.Quantity > qty)
                            {
                                // IndexOf returns 0 when the pipe is the first character and -1
                                // when there is none; only a pipe after the first character leads
                                // to the split.
                                if (arg.SerialNumber.IndexOf("|") > 0)
                                {
                                    var serialnumbers = arg.SerialNumber.Split('|');

                                    if (serialnumbers.Length > 0)
                                    {
                                        foreach (var sn in serialnumbers)
                                        {
                                            var newTransferOutDetail = new TransferOutDetail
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
                                                MyQuantity = decimal.One.ToString() + " " + arg.Product.Symbol,
                                                NetAmount = arg.SalePrice,
                                                OutQuantity = arg.OutQuantity,
                                                ProductId = arg.ProductId,
                                                Product = arg.Product,
                                                Quantity = qty,
                                                QuantityCalculation = arg.QuantityCalculation,
                                                ReceivedQuantity = arg.ReceivedQuantity,
                                                SalePrice = arg.SalePrice,
                                                SerialNumber = sn,
                                                TransferOutDetialGUID = arg.TransferOutDetialGUID,
                                                TransferOutId = arg.TransferOutId
                                            };

                                            TransferOut.TransferOutDetails.Add(newTransferOutDetail);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // MyQuantity is the display text: two decimals for fractional
                                // units, none otherwise. Example: 2.456 kg gives "2.46 kg", while
                                // 2.5 of a whole unit gives "2" because decimal.Round rounds
                                // halves to even; a null quantity shows as 0.
                                arg.MyQuantity = decimal.Round(arg.Quantity ?? decimal.Zero, (arg.Product.FractionalUnit) ? 2 : 0).ToString() + " " + arg.Product.Symbol;
                                TransferOut.TransferOutDetails.Add(arg);

                                // A line was just added, so this always sets "#4cc4ff".
                                TransferOutDetailButtonBorderColor = TransferOut.TransferOutDetails.Any() ? "#4cc4ff" : "Red";
                            }
                        });

                        // These run as soon as navigation and subscription are done, not when the
                        // editor replies.
                        IsBusy = false;                        
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the row picked by the last swipe. TransferOutDetails is indexed directly by
        /// ItemIndex, so the index must still match the list's row order.
        /// </summary>
        private async void OnDeleteTransferOutDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                var itemtodelete = TransferOut.TransferOutDetails[ItemIndex];
                if (itemtodelete != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        TransferOut.TransferOutDetails.Remove(itemtodelete);

                        _dialogService.ShowToast("Record deleted.");

                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                // Reached when ItemIndex is -1 or editing is disabled; the message names the
                // current status by its enum description.
                _dialogService.ShowToast("Product can not be deleted in " + (EnumHelper.GetDescription(TransferOut.Status) + " transactions"));
            }
        }
        /// <summary>
        /// Shows the options sheet for the current state and routes the choice. obj is the popup
        /// layout, passed on to save and approve so that a stock or credit prompt can be shown. The
        /// state tests mirror ShowActionButtons, except that revise mode is checked first.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // OnOpenReviseTransferOut sets revise mode; while it holds, the only option is to
            // submit the revision.
            if (ShowReviseButton)
            {
                string aResult = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");

                //Cancel
                if (aResult == "Cancel") { }
                //Revise
                else if (aResult == "Revise")
                {
                    OnSave("Revise", obj);
                }
            }
            // Approved
            // Actions : Revise, Void, Copy, Download PDF, Send
            // Buttons : AfterApproved, CopyPrint
            else if (TransferOut.Id > 0 && (int)TransferOut.Status > (int)TransferOutStatus.Pending && (int)TransferOut.Status < (int)TransferOutStatus.Void)
            {
                // Approved state, where the options are copy, revise, void, PDF and send, and no
                // save.
                string aResult = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Revise", "Void", "Download PDF", "Send");

                // Any result without a matching case, including Cancel, does nothing.
                switch (aResult)
                {
                    //Cancel
                    case "Cancel":
                        break;
                    case "Copy":
                        OnCopyTransferOut();
                        break;
                    case "Revise":
                        OnOpenReviseTransferOut();
                        break;
                    case "Void":
                        OnMarkAsVoid();
                        break;
                    case "Download PDF":
                        OnPDFTransferOut();
                        break;
                    case "Send":
                        OnSendTransferOut();
                        break;
                    default:
                        break;
                }
            }
            // Approved And Void
            // Actions : Copy, Download PDF, Send
            // Buttons : CopyPrint
            else if (TransferOut.Id > 0 && TransferOut.Status == TransferOutStatus.Void)
            {
                string aResult = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");

                switch (aResult)
                {
                    //Cancel
                    case "Cancel":
                        break;
                    case "Copy":
                        OnCopyTransferOut();
                        break;
                    case "Download PDF":
                        OnPDFTransferOut();
                        break;
                    case "Send":
                        OnSendTransferOut();
                        break;
                    default:
                        break;
                }
            }
            else if (TransferOut.Id > 0 && (int)TransferOut.Status >= (int)TransferOutStatus.Pending)
            {
                // A Pending document can be saved or approved, but it is not offered Pending
                // again.
                string aResult = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");

                switch (aResult)
                {
                    //Cancel
                    case "Cancel":
                        break;
                    //SaveAndClose
                    case "Save And Close":
                        OnSave("SaveAndClose");
                        break;
                    //SaveAndNew
                    case "Save And New":
                        OnSave("SaveAndNew");
                        break;
                    //SaveAndContinue
                    case "Save And Continue Edit":
                        OnSave("SaveAndContinue");
                        break;
                    //SaveAndApprove
                    case "Save And Approve":
                        OnSave("SaveAndApprove", obj);
                        break;
                    case "Approve":
                        OnMarkAsApproved(obj);
                        break;
                    case "Copy":
                        OnCopyTransferOut();
                        break;
                    case "Download PDF":
                        OnPDFTransferOut();
                        break;
                    case "Send":
                        OnSendTransferOut();
                        break;
                    default:
                        break;
                }
            }
            else if (TransferOut.Id > 0) 
            {
                // Saved documents numbered below Pending also get the Pending option.
                string aResult = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");

                switch (aResult)
                {
                    //Cancel
                    case "Cancel":
                        break;
                    //SaveAndClose
                    case "Save And Close":
                        OnSave("SaveAndClose");
                        break;
                    //SaveAndNew
                    case "Save And New":
                        OnSave("SaveAndNew");
                        break;
                    //SaveAndContinue
                    case "Save And Continue Edit":
                        OnSave("SaveAndContinue");
                        break;
                    //SaveAndApprove
                    case "Save And Approve":
                        OnSave("SaveAndApprove", obj);
                        break;
                    case "Pending":
                        OnMarkAsPending();
                        break;
                    case "Approve":
                        OnMarkAsApproved(obj);
                        break;
                    case "Copy":
                        OnCopyTransferOut();
                        break;
                    case "Download PDF":
                        OnPDFTransferOut();
                        break;
                    case "Send":
                        OnSendTransferOut();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                string aResult;
                // A new document offers only the save actions.
                aResult = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");

                switch (aResult)
                {
                    //Cancel
                    case "Cancel":
                        break;
                    //SaveAndClose
                    case "Save And Close":
                        OnSave("SaveAndClose");
                        break;
                    //SaveAndNew
                    case "Save And New":
                        OnSave("SaveAndNew");
                        break;
                    //SaveAndContinue
                    case "Save And Continue Edit":
                        OnSave("SaveAndContinue");
                        break;
                    //SaveAndApprove
                    case "Save And Approve":
                        OnSave("SaveAndApprove", obj);
                        break;
                    default:
                        break;
                }
            }
        }

        private async void OnCancelTransferOut()
        {
            // Leaves the page without saving; the loading dialog is disposed once navigation
            // completes.
            using (Acr.UserDialogs.IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        private async void OnCopyTransferOut()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(TimeSpan.FromSeconds(1));
            dialog.Show();
            IsBusy = false;
            PageTitle = "Add Transfer Out";
            // Turns the screen into a new document seeded from the current one. A fresh
            // TransferOut with today's date and the configured currency is filled by Populate from
            // the old one, then replaces it, which reruns ShowActionButtons.
            var newTransferOut = new TransferOut { Date = DateTime.Now.Date, CurrencyCode = (_settingsService.CurrencyCodeSetting) };
            newTransferOut.Populate(TransferOut);
            TransferOut = newTransferOut;

            IsEnabled = true;
            // Series are reloaded for the copy; a failed call leaves SeriesList null.
            var series = await _transferOutService.GetSeries();
            SeriesList = series?.ModelList;

            TransferOut.TransferOutDetails = TransferOut.TransferOutDetails ?? new ObservableCollection<TransferOutDetail>();

            // Display quantities are rebuilt for each copied line, using the same rounding as the
            // editor reply.
            foreach (var od in TransferOut.TransferOutDetails)
            {
                od.MyQuantity = decimal.Round(od.Quantity.HasValue ? od.Quantity.Value : decimal.Zero, (od.Product.FractionalUnit) ? 2 : 0).ToString() + " " + od.Product.Symbol;
                // The loop body runs only when at least one line exists, so this sets the blue
                // colour.
                TransferOutDetailButtonBorderColor = TransferOut.TransferOutDetails.Any() ? "#4cc4ff" : "Red";
            }

            Height = 0;
            // Recomputes the flags from the copied document's Id and Status.
            ShowActionButtons();
            dialog.Hide();
        }

        /// <summary>
        /// Validates the document, sends it to the service call for actionType and acts on the
        /// result. actionType must be exactly "SaveAndNew", "SaveAndClose", "SaveAndContinue",
        /// "SaveAndApprove" or "Revise"; any other value makes no call and leaves response as a new
        /// ResponseModel.
        /// </summary>
        private async void OnSave(string actionType, object obj = null)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var isTransferOutDetailValid = false;
                // Line validation runs first and marks every invalid line red, whatever state the
                // header is in.
                isTransferOutDetailValid = ValidateTransferOutDetails();

                // & binds tighter than &&, so the header and line results are combined first; an
                // empty line list then fails the check as well.
                if (TransferOut.ValidateProperties() & isTransferOutDetailValid && TransferOut.TransferOutDetails.Any())
                {
                    var response = new ResponseModel<TransferOut>();

                    switch (actionType)
                    {
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            {
                                // An Id above 0 means the document already exists on the server,
                                // so it is edited; otherwise it is added.
                                response = TransferOut.Id > 0 ? await _transferOutService.EditTransferOut(TransferOut) : await _transferOutService.AddTransferOut(TransferOut);
                                break;
                            }
                        case "SaveAndApprove":
                            {
                                // AllowOutOfStock is false on the first attempt and is true only
                                // after the user accepted the out-of-stock prompt.
                                response = TransferOut.Id > 0 ? await _transferOutService.UpdateAndApproveTransferOut(TransferOut, AllowOutOfStock) : await _transferOutService.AddAndApproveTransferOut(TransferOut,AllowOutOfStock);
                                break;
                            }
                        case "Revise":
                            {
                                response = await _transferOutService.ReviseTransferOut(TransferOut, AllowOutOfStock);
                                break;
                            }
                        default:
                            break;
                    }

                    // Both 201 and 200 count as success.
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        // The allowance is cleared after success so the next save starts without
                        // it.
                        AllowOutOfStock = false;
                        AllowOutOfStock = false;
                        switch (actionType)
                        {
                            case "SaveAndClose":
                                // Subscribers get "UpdateTransferOut" for a document with an Id
                                // and "AddTransferOut" otherwise, with the server's copy as the
                                // payload.
                                MessagingCenter.Send(this, (TransferOut.Id > 0) ? "UpdateTransferOut" : "AddTransferOut", response?.Model);
                                await _navigationService.NavigateToAsync<TransferOutListViewModel>();
                                break;
                            case "SaveAndNew":
                                MessagingCenter.Send(this, (TransferOut.Id > 0) ? "UpdateTransferOut" : "AddTransferOut", response?.Model);
                                // The old line collection is emptied before a new document
                                // replaces it. The from warehouse then goes back to the default
                                // and the to warehouse is cleared, and both are written into the
                                // new document.
                                TransferOut.TransferOutDetails.Clear();
                                TransferOut = new TransferOut { Date = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting };
                                if (FromWarehouseList != null && FromWarehouseList.Count > 0)
                                {
                                    SelectedFromWarehouse = FromWarehouseList.Find(x => x.IsDefault);
                                }
                                
                                SelectedToWarehouse = null;
                                TransferOut.TransferOutDetails = TransferOut.TransferOutDetails ?? new ObservableCollection<TransferOutDetail>();
                                Height = 0;
                                ShowActionButtons();
                                break;
                            case "SaveAndContinue":
                                MessagingCenter.Send(this, (TransferOut.Id > 0) ? "UpdateTransferOut" : "AddTransferOut", response?.Model);
                                PageTitle = "Edit Transfer Out";
                                var transferOutDate = TransferOut.Date;
                                // The server copy becomes the working document, but the date shown
                                // before saving is kept.
                                TransferOut = response.Model;
                                TransferOut.Date = transferOutDate;

                                _dialogService.ShowToast("Record has been saved successfully");
                                TransferOut.TransferOutDetails = TransferOut.TransferOutDetails ?? new ObservableCollection<TransferOutDetail>();

                                foreach (var od in TransferOut.TransferOutDetails)
                                {
                                    od.MyQuantity = decimal.Round(od.Quantity.HasValue ? od.Quantity.Value : decimal.Zero, (od.Product.FractionalUnit) ? 2 : 0).ToString() + " " + od.Product.Symbol;
                                    TransferOutDetailButtonBorderColor = TransferOut.TransferOutDetails.Any() ? "#4cc4ff" : "Red";
                                }

                                ShowActionButtons();
                                break;
                            case "SaveAndApprove":
                                MessagingCenter.Send(this, (TransferOut.Id > 0) ? "UpdateTransferOut" : "AddTransferOut", response?.Model);
                                // Only Status is taken from the server copy before navigating
                                // back.
                                TransferOut.Status = response.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                            case "Revise":
                                MessagingCenter.Send(this, "ReviseTransferOut", response?.Model);
                                TransferOut.Status = response.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                            default:
                                break;
                        }

                        dlg.Hide();
                    }
                    else
                    {
                        dlg.Hide();
                        IsBusy = false;
                        // The refusal is detected by text in the raw error JSON, which is then
                        // parsed as an OutOfStockErrorModel.
                        if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                        {
                            // obj is the popup layout passed through from the command; it is null
                            // when the save started with only an action name.
                            var res = obj as SfPopupLayout;
                            var outOfStockError = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                            ConfirmationPopupTitle = "Quantity is out of stock";

                            ShowConfirmationPopupGrid = true;
                            ShowConfirmationPopupContent = false;
                            ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                            OutOfStockItems = outOfStockError.List.ToList();
                            foreach (var item in OutOfStockItems)
                            {
                                // Each message keeps only the text after the fixed prefix.
                                // Example: "Out of stock, Cable available quantity is 4" becomes
                                // "4".
                                item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                            }

                            // Without a layout there is nowhere to ask, so the title is shown as a
                            // toast and nothing is retried.
                            if (res == null)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            // Accepting re-runs the action that was refused, Revise or
                            // SaveAndApprove, with out-of-stock allowed and this popup layout kept
                            // for any prompt the retry brings.
                            if (actionType == "Revise")
                                res.PopupView.AcceptCommand = new Command(() => OnConfirmReviseAllowStock(res));
                            else
                                res.PopupView.AcceptCommand = new Command(() => OnConfirmSaveAndApproveAllowStock(res));
                            res.PopupView.IsFullScreen = true;
                            res.Show();
                        }
                        else if (response.ResponseError != null && response.ResponseError.Contains("greater than customer credit limit"))
                        {
                            var res = obj as SfPopupLayout;
                            // A credit-limit refusal shows the server's own text as the question.
                            ConfirmationPopupTitle = "Out Of Credit Limit";

                            ConfirmationPopupContent = response.ResponseError + " Are you sure to continue?";
                            ShowConfirmationPopupGrid = false;
                            ShowConfirmationPopupContent = true;

                            if (res == null)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            // Accepting retries as SaveAndApprove with AllowCreditLimit set.
                            res.PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowCreditLimit);
                            res.PopupView.IsFullScreen = true;
                            res.Show();
                        }
                        else if (response.ResponseError != null || response.Errors != null)
                            _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));

                    }
                }
                else
                {
                    // A failed validation refreshes the missing-lines colour and ends the busy state;
                    // the lines and fields already show their own errors.
                    TransferOutDetailButtonBorderColor = TransferOut.TransferOutDetails.Any() ? "#4cc4ff" : "Red";
                    dlg.Hide();
                    IsBusy = false;
                }
                
            }
        }

        /// <summary>
        /// Resets every line's error marks, then flags each line that fails its own validation. All
        /// lines are checked rather than stopping at the first failure, and an empty list counts as
        /// valid because OnSave rejects that case separately.
        /// </summary>
        private bool ValidateTransferOutDetails()
        {
            bool isvalid = true;

            

            foreach (var transferOutDetail in TransferOut.TransferOutDetails)
            {
                transferOutDetail.BorderColor = "Transparent";
                transferOutDetail.DisplayError = false;
                if (!transferOutDetail.ValidateProperties())
                {
                    transferOutDetail.BorderColor = "Red";
                    transferOutDetail.DisplayError = true;
                    isvalid = false;
                }
            }
            return isvalid;
        }

        /// <summary>
        /// Accept handler of the out-of-stock popup: retries approval with negative stock allowed.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            AllowOutOfStock = true;

            AllowOutOfStock = true;
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Accept handler of the credit-limit popup: retries approval with the limit overridden.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            AllowCreditLimit = true;

            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Accept handler of the out-of-stock popup during a revision: retries Revise with negative
        /// stock allowed.
        /// </summary>
        private void OnConfirmReviseAllowStock(object obj)
        {
            AllowOutOfStock = true;
            OnSave("Revise", obj);
        }

        /// <summary>
        /// Downloads the PDF and hands it to the platform ISave service under the name
        /// "TransferOuts-" plus the document Number plus ".pdf".
        /// </summary>
        private async void OnPDFTransferOut()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;

                var response = await GetPdfStreamAsync();
                if (response == null)
                {
                    IsBusy = false;
                    return;
                }

                // The response stream is copied into memory before it is handed on.
                MemoryStream stream = new MemoryStream();
                response.CopyStream(stream);

                DependencyService.Get<ISave>().Save("TransferOuts-" + TransferOut.Number + ".pdf", "application/pdf", stream);

                IsBusy = false;
            }
        }
        /// <summary>
        /// Same download as OnPDFTransferOut, but the file goes to ISave.Send instead of Save.
        /// </summary>
        private async void OnSendTransferOut()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;

                var response = await GetPdfStreamAsync();
                if (response == null)
                {
                    IsBusy = false;
                    return;
                }

                MemoryStream stream = new MemoryStream();
                response.CopyStream(stream);

                DependencyService.Get<ISave>().Send("TransferOuts-" + TransferOut.Number + ".pdf", "application/pdf", stream);

                IsBusy = false;
            }
        }

        private async Task<Stream> GetPdfStreamAsync()
        {
            // Builds the relative PDF path from the active company, branch and document Id.
            // Example: company 7, branch 2 and Id 15 give "/api/7/2/TransferOuts/15/Pdf". When
            // ReadPdfStreamAsync returns null, both callers stop.
            var url = new Uri(string.Format("/api/{0}/{1}/TransferOuts/{2}/Pdf", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, TransferOut.Id), UriKind.Relative);
            var httpRequesrMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
            return await ReadPdfStreamAsync(client.SendAsync(httpRequesrMessage));
        }

        /// <summary>
        /// Switches an approved document into revise mode: editing is enabled, and ShowReviseButton
        /// makes the options sheet offer only Revise. ShowActionButtons is not called here, so
        /// these flags hold until TransferOut is replaced.
        /// </summary>
        private async void OnOpenReviseTransferOut()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(TimeSpan.FromSeconds(1));
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Transfer Out";
            IsEnabled = true;

            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// Approval goes through the same path as Save And Approve, so current edits are saved and
        /// the stock and credit prompts apply.
        /// </summary>
        private void OnMarkAsApproved(object obj)
        {
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Changes the status on the server by Id only. On success the local status is set to
        /// Pending, the document is broadcast and the page closes; on failure the page stays open
        /// and shows a toast.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _transferOutService.MarkAsPendingTransferOut(TransferOut.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                TransferOut.Status = TransferOutStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingTransferOut", TransferOut);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Same flow as OnMarkAsPending, but it sets Void and broadcasts "MarkAsVoidTransferOut".
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _transferOutService.MarkAsVoidTransferOut(TransferOut.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                TransferOut.Status = TransferOutStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidTransferOut", TransferOut);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Loads reference data, then the document when data is given. The from list comes from
        /// GetWarehouses and the to list from GetAllWarehousesApi, so the two lists can differ.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                    PageTitle = "Add Transfer Out";
                IsEnabled = true;
                Height = 0;
                var fromWhResponse = await _warehouseService.GetWarehouses();
                FromWarehouseList = fromWhResponse?.ModelList;
                var warehousesResponse = await _warehouseService.GetAllWarehousesApi();
                ToWarehouseList = warehousesResponse?.ModelList;

                var response = await _transferOutService.GetSeries();
                SeriesList = response?.ModelList;

                if (FromWarehouseList != null && FromWarehouseList.Count > 0)
                {
                    // A new document starts with the default from warehouse; Find returns null
                    // when no warehouse is marked default.
                    SelectedFromWarehouse = FromWarehouseList.Find(x => x.IsDefault);
                }
                // data is a TransferOut to edit; null opens a blank new document.
                if (data != null)
                {
                    PageTitle = "Edit Transfer Out";
                    ShowEntry = true;

                    // The document passed in is used to request the full record from the server,
                    // and stays shown when the server returns none.
                    var transferOutResponse = await _transferOutService.GetTransferOut((TransferOut)data);
                    TransferOut = transferOutResponse?.Model ?? (TransferOut)data;

                    // Documents that are Approved or later open read-only.
                    if ((int)TransferOut.Status >= (int)TransferOutStatus.Approved)
                    {
                        PageTitle = "Transfer Out";
                        IsEnabled = false;
                    }

                    // Selections are restored after TransferOut is replaced, so the setters write
                    // the matching warehouse objects back into the loaded document.
                    if (TransferOut?.FromId != null)
                    {
                        SelectedFromWarehouse = FromWarehouseList.Find(a => a.Id == (TransferOut?.FromId));
                    }
                    if (TransferOut?.ToId != null)
                    {
                        // Find returns null when the stored warehouse is not in the loaded list,
                        // and no list comes back when the server call fails; either clears ToId.
                        SelectedToWarehouse = ToWarehouseList?.Find(a => a.Id == (TransferOut?.ToId));
                    }

                    // Display quantities are built for each loaded line, using the same rounding
                    // as the other load paths.
                    foreach (var od in TransferOut.TransferOutDetails)
                    {
                        od.MyQuantity = decimal.Round(od.Quantity.HasValue ? od.Quantity.Value : decimal.Zero, (od.Product.FractionalUnit) ? 2 : 0).ToString() + " " + od.Product.Symbol;
                    }
                }
            }
        }
        #endregion
    }
}
