/*
 * Drives the page for creating, editing, revising and changing the status of a stock adjustment
 * document and its detail rows. InitializeAsync loads adjustment types, series and, when enabled,
 * master groups. It then either fetches an existing document or asks the server for a proposed
 * number for a new one. Detail rows come back from the detail page over MessagingCenter: a row
 * with the same GUID is replaced and NetAmount is re-totalled. The action sheet and the visible
 * buttons both follow the document's Id and Status, and all save paths run through OnSave, which
 * validates, calls the matching service method and, on an out-of-stock or credit-limit refusal,
 * shows a confirmation popup whose accept reruns the save with an override flag set.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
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
    /// Keeps one InventoryAdjustment as the document being edited. The selection setters below
    /// write straight onto whichever instance is current, so the document must be replaced before
    /// they are set for a new one.
    /// </summary>
    class InventoryAdjustmentPostViewModel : ViewModelBase
    {
        #region Declarations

        /// <summary>
        /// Each service call returns a response whose StatusCode, Model, ModelList, JsonResult,
        /// ResponseError or Errors the methods below read; a null response is tolerated only where
        /// the code uses the ?. operator.
        /// </summary>
        private readonly IInventoryAdjustmentService _inventoryAdjustmentService;
        private readonly IContactService _contactService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAdjustmentTypesService _adjustmentTypesService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;

        /// <summary>
        /// Backing field for the edited document. The constructor assigns a fresh one dated today,
        /// so the selection setters have a target before InitializeAsync runs.
        /// </summary>
        InventoryAdjustment inventoryAdjustment;

        /// <summary>
        /// Filled once in InitializeAsync; SelectedAdjustmentType is looked up in it by Id when an
        /// existing document is loaded.
        /// </summary>
        List<AdjustmentTypes> adjustmentTypesList;
        AdjustmentTypes selectedAdjustmentType;

        /// <summary>
        /// Holds one fixed hex colour string when the document has rows and "Red" when it has none,
        /// so an empty list is flagged on the details button.
        /// </summary>
        string inventoryAdjustmentDetailButtonBorderColor;

        /// <summary>
        /// Stays null unless MasterGroupEnable is on, because only then does InitializeAsync fetch
        /// it.
        /// </summary>
        List<MasterGroup> masterGroupsList;
        MasterGroup selectedMasterGroup;

        /// <summary>
        /// Series names as plain strings; loaded in InitializeAsync and reloaded when a document is
        /// copied.
        /// </summary>
        List<string> seriesList;
        string selectedSeries;
        /// <summary>
        /// Index of the row last swiped, written by OnSwipe and read by the delete command; -1
        /// means no row is chosen and delete does nothing.
        /// </summary>
        public int ItemIndex { get; set; }

        #endregion

        #region Properties

        public InventoryAdjustment InventoryAdjustment
        {
            get => inventoryAdjustment;
            // Every assignment re-evaluates the action buttons, so replacing the document on load,
            // copy, save-and-new or save-and-continue also refreshes which buttons show.
            set
            {
                _ = SetProperty(ref inventoryAdjustment, value, "InventoryAdjustment");
                ShowActionButtons();
            }
        }

        public List<AdjustmentTypes> AdjustmentTypesList
        {
            get { return adjustmentTypesList; }
            set { _ = SetProperty(ref adjustmentTypesList, value, "AdjustmentTypesList"); }
        }

        public AdjustmentTypes SelectedAdjustmentType
        {
            get { return selectedAdjustmentType; }
            set
            {
                _ = SetProperty(ref selectedAdjustmentType, value, "SelectedAdjustmentType");
                // A cleared selection stores 0 as the id. A chosen one also stores a new
                // AdjustmentTypes holding only Id and Name rather than the list's own object.
                InventoryAdjustment.AdjustmentTypeId = selectedAdjustmentType != null ? selectedAdjustmentType.Id : 0;
                if (selectedAdjustmentType != null)
                {
                    InventoryAdjustment.AdjustmentType = new AdjustmentTypes()
                    {
                        Id = selectedAdjustmentType.Id,
                        Name = selectedAdjustmentType.Name
                    };
                }
            }
        }

        public string InventoryAdjustmentDetailButtonBorderColor
        {
            get => inventoryAdjustmentDetailButtonBorderColor;
            set => _ = SetProperty(ref inventoryAdjustmentDetailButtonBorderColor, value, "InventoryAdjustmentDetailButtonBorderColor");
        }

        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { _ = SetProperty(ref masterGroupsList, value, "MasterGroupsList"); }
        }

        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                _ = SetProperty(ref selectedMasterGroup, value, "SelectedMasterGroup");
                // MasterGroupId is nullable, so clearing the selection leaves the document with no
                // master group, which OnSave rejects when a master group is required.
                InventoryAdjustment.MasterGroupId = selectedMasterGroup?.Id;
                InventoryAdjustment.MasterGroup = selectedMasterGroup;
            }
        }

        public List<string> SeriesList
        {
            get { return seriesList; }
            set { _ = SetProperty(ref seriesList, value, "SeriesList"); }
        }

        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                _ = SetProperty(ref selectedSeries, value, "SelectedSeries");
                // The series string is copied as it is; a null selection clears the document's
                // Series.
                InventoryAdjustment.Series = selectedSeries;
            }
        }

        #endregion

        #region Behaviors

        /// <summary>
        /// Sets the six button flags from the document's Id and Status. The branches are tested in
        /// order and the first match wins: a saved document is sorted by Status, and an unsaved one
        /// (Id 0 or less) gets only Save. The Status comparisons rely on the enum's numeric order.
        /// </summary>
        void ShowActionButtons()
        {
            if (InventoryAdjustment == null) return;

            // Statuses strictly between Pending and Posted count as approved here: saving and the
            // option menu are hidden, leaving the after-approval and copy/print buttons.
            if (InventoryAdjustment.Id > 0 && (InventoryAdjustment.Status > InventoryAdjustmentStatus.Pending && InventoryAdjustment.Status < InventoryAdjustmentStatus.Posted))
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;

            }
            else if (InventoryAdjustment.Id > 0 && InventoryAdjustment.Status == InventoryAdjustmentStatus.Void)
            {
                // A voided document keeps only copy/print.
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;

            }
            else if (InventoryAdjustment.Id > 0 && InventoryAdjustment.Status >= InventoryAdjustmentStatus.Pending)
            {
                // Reached by statuses at or above Pending that the two branches above did not
                // catch. Saving and the option menu stay available, but the pending option is
                // hidden.
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;

            }
            else if (InventoryAdjustment.Id > 0)
            {
                // A saved document whose Status sorts below Pending also gets the pending option,
                // so it can be marked pending from the menu.
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;

            }
            else
            {
                // An unsaved document shows only Save, since copy, print and status changes all
                // act on a server Id.
                ShowOptionButton = false;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = false;
                ShowPendingOptionButton = false;

            }
        }
        #endregion

        #region Constructor

        public InventoryAdjustmentPostViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            IInventoryAdjustmentService inventoryAdjustmentService,
            IContactService contactService,
            IMasterGroupService masterGroupService,
            IAdjustmentTypesService adjustmentTypesService,
            ICurrencyService currencyService,
            IAttachmentService mediaAttachmentService) : base(
            connectionService,
            navigationService,
            dialogService,
            settingService)
        {
            // Dated today with the time part removed; InitializeAsync replaces this document when
            // an existing one is edited.
            InventoryAdjustment = new InventoryAdjustment()
            {
                Date = DateTime.Now.Date
            };

            // Gives the subscription below a collection to add rows to before any document is
            // loaded.
            InventoryAdjustment.InventoryAdjustmentDetails = InventoryAdjustment.InventoryAdjustmentDetails ?? new ObservableCollection<InventoryAdjustmentDetail>();

            // Dropping any earlier subscription for this instance first leaves a single handler,
            // so one message from the detail page adds its row once.
            MessagingCenter.Unsubscribe<InventoryAdjustmentDetailPostViewModel, InventoryAdjustmentDetail>(this, MessagingConstants.UpdateInventoryAdjustmentDetailList);

            MessagingCenter.Subscribe<InventoryAdjustmentDetailPostViewModel, InventoryAdjustmentDetail>(this, MessagingConstants.UpdateInventoryAdjustmentDetailList, async (sender, arg) =>
            {
                // Rows are matched by GUID. An edited row is removed and re-added at the end of
                // the list, and a row with a new GUID is simply appended.
                var selectedItem = InventoryAdjustment.InventoryAdjustmentDetails?.ToList().Find(a => a.InventoryAdjustmentDetialGUID == arg.InventoryAdjustmentDetialGUID);
                if (selectedItem != null)
                {
                    InventoryAdjustment.InventoryAdjustmentDetails.Remove(selectedItem);
                }
                InventoryAdjustment.InventoryAdjustmentDetails.Add(arg);
                // After the add the list always has at least one row, so the colour here is the
                // non-empty one.
                InventoryAdjustmentDetailButtonBorderColor = InventoryAdjustment.InventoryAdjustmentDetails.Any() ? "#40dcb2" : "Red";
                CalculateNetAmount();
            });

            _inventoryAdjustmentService = inventoryAdjustmentService;
            _contactService = contactService;
            _masterGroupService = masterGroupService;
            _adjustmentTypesService = adjustmentTypesService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
        }

        /// <summary>
        /// Rebuilds the total from zero each time, so adds, edits and deletes all leave it
        /// consistent. For example, rows of 10.5 and 4 give 14.5, and an empty list gives 0.
        /// </summary>
        void CalculateNetAmount()
        {
            InventoryAdjustment.NetAmount = 0;
            foreach (var item in InventoryAdjustment.InventoryAdjustmentDetails)
            {
                InventoryAdjustment.NetAmount += item.NetAmount;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Because of the =&gt; body, each command property builds a new Command every time it is
        /// read.
        /// </summary>
        public ICommand AdjustmentTypeChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnAdjustmentTypeChange);
        public ICommand InventoryAdjustmentDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnInventoryAdjustmentDetail);
        public ICommand DeleteCommand => new Command<object>(OnDeleteInventoryAdjustmentDetail);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public ICommand CopyInventoryAdjustmentCommand => new Command(OnCopyInventoryAdjustment);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        /// <summary>
        /// Takes either a bare action name or a Tuple of action name and the popup layout used for
        /// the out-of-stock and credit-limit confirmations. The tuple's second item reaches OnSave
        /// as obj.
        /// </summary>
        public ICommand SaveCommand => new Command<object>((obj) =>
        {
            if (obj is string actionType)
            {
                OnSave(actionType);
                return;
            }

            var t = (Tuple<string, object>)obj;
            OnSave(t.Item1, t.Item2);
        });
        public ICommand OpenReviseCommand => new Command(OnOpenReviseInventoryAdjustment);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        public ICommand PDFCommand => new Command(OnPDFInventoryAdjustment);
        public ICommand SendCommand => new Command(OnSendInventoryAdjustment);
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);
        public ICommand CancelCommand => new Command(OnCancelInventoryAdjustment);
        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);

        /// <summary>
        /// Deletes the row at ItemIndex, the one last swiped, and then re-totals NetAmount. When
        /// ItemIndex is -1 nothing is removed.
        /// </summary>
        async void OnDeleteInventoryAdjustmentDetail(object obj)
        {
            if (ItemIndex != -1)
            {
                var selectedItem = InventoryAdjustment.InventoryAdjustmentDetails[ItemIndex];
                if (selectedItem != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        InventoryAdjustment.InventoryAdjustmentDetails.Remove(selectedItem);
                        CalculateNetAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// A null event resets ItemIndex to -1, so delete stays inert until the next swipe sets a
        /// real index.
        /// </summary>
        async void OnSwipe(SwipingEventArgs e)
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

        /// <summary>
        /// Handles only an empty value: it clears the selection, and through the setter the
        /// document's AdjustmentTypeId becomes 0.
        /// </summary>
        void OnAdjustmentTypeChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedAdjustmentType = null;
            }
        }

        void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // An empty value clears the selection, which through the setter also clears the
            // document's Series.
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // An empty value clears the selection, which through the setter sets the document's
            // MasterGroupId to null.
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        /// <summary>
        /// Leaves the page without saving. The loading dialog is created only for the navigation
        /// and is disposed when the using block ends.
        /// </summary>
        async void OnCancelInventoryAdjustment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        //displays the action sheet
        async void OnDisplayActionSheetCommand(Object obj)
        {
            // Revise mode, switched on by OnOpenReviseInventoryAdjustment, offers only Revise. It
            // passes obj so that a stock refusal can open its confirmation popup.
            if (ShowReviseButton)
            {
                // DisplayActionSheet returns the tapped label, so each case string must match a
                // button text exactly. Any other result matches no case and does nothing.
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
                // The branches from here on mirror ShowActionButtons in the same order, so the
                // menu matches the buttons on screen. This approved range offers copy, revise,
                // void, PDF and send.
                if (InventoryAdjustment.Id > 0 && (InventoryAdjustment.Status > InventoryAdjustmentStatus.Pending && InventoryAdjustment.Status < InventoryAdjustmentStatus.Posted)) //after approved button
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Revise", "Void", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Copy":
                            OnCopyInventoryAdjustment();
                            break;
                        case "Revise":
                            // Revise from this menu only switches the page into revise mode. The
                            // server call happens when Revise is then picked from the revise-mode
                            // menu.
                            OnOpenReviseInventoryAdjustment();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Download PDF":
                            OnPDFInventoryAdjustment();
                            break;
                        case "Send":
                            OnSendInventoryAdjustment();
                            break;
                    }
                }
                else if (InventoryAdjustment.Id > 0 && InventoryAdjustment.Status == InventoryAdjustmentStatus.Void)
                {
                    // A voided document can only be copied, downloaded or sent.
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Copy":
                            OnCopyInventoryAdjustment();
                            break;
                        case "Download PDF":
                            OnPDFInventoryAdjustment();
                            break;
                        case "Send":
                            OnSendInventoryAdjustment();
                            break;
                    }
                }
                else if (InventoryAdjustment.Id > 0 && InventoryAdjustment.Status >= InventoryAdjustmentStatus.Pending)//pending and approved option
                {
                    // Only Save And Approve and Approve pass obj on to OnSave. The plain saves
                    // send no popup, so a stock or credit refusal on them ends in a toast.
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
                        case "Copy":
                            OnCopyInventoryAdjustment();
                            break;
                        case "Download PDF":
                            OnPDFInventoryAdjustment();
                            break;
                        case "Send":
                            OnSendInventoryAdjustment();
                            break;
                    }
                }
                else if (InventoryAdjustment.Id > 0)//edit save option
                {
                    // Same as the branch above, plus Pending, which marks the saved document
                    // pending on the server.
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
                        case "Copy":
                            OnCopyInventoryAdjustment();
                            break;
                        case "Download PDF":
                            OnPDFInventoryAdjustment();
                            break;
                        case "Send":
                            OnSendInventoryAdjustment();
                            break;

                    }
                }
                else
                {
                    // An unsaved document offers only the save variants, because the other actions
                    // need a server Id.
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
        /// Opens the detail page for a tapped record, or for a new row when called with null. Taps
        /// on items whose ItemType is not "Record" are ignored, and so is every tap when the page
        /// is read-only (IsEnabled false).
        /// </summary>
        async void OnInventoryAdjustmentDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs inventoryAdjustmentDetail)
        {
            if (inventoryAdjustmentDetail == null || inventoryAdjustmentDetail.ItemType.ToString().Equals("Record"))
            {
                if (IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // A null ItemData opens the detail page with no row, which is the add
                        // case.
                        await _navigationService.NavigateToAsync<InventoryAdjustmentDetailPostViewModel>((InventoryAdjustmentDetail)inventoryAdjustmentDetail?.ItemData);

                        // A one-shot handler: on the first message it unsubscribes this instance,
                        // goes back to this page, and then swaps in the returned row by GUID.
                        MessagingCenter.Subscribe<InventoryAdjustmentDetailPostViewModel, InventoryAdjustmentDetail>(this, MessagingConstants.UpdateInventoryAdjustmentDetailList, async (sender, arg) =>
                        {
                            MessagingCenter.Unsubscribe<InventoryAdjustmentDetailPostViewModel, InventoryAdjustmentDetail>(this, MessagingConstants.UpdateInventoryAdjustmentDetailList);
                            await _navigationService.NavigateBackAsync();
                            var selectedItem = InventoryAdjustment.InventoryAdjustmentDetails?.ToList().Find(a => a.InventoryAdjustmentDetialGUID == arg.InventoryAdjustmentDetialGUID);
                            if (selectedItem != null)
                            {
                                InventoryAdjustment.InventoryAdjustmentDetails.Remove(selectedItem);
                            }

                            // Builds the quantity label. Quantity 3.456 with FractionalUnit gives
                            // "3.46" followed by a space and the product symbol; without
                            // FractionalUnit it gives "3"; a null Quantity gives "0".
                            // decimal.Round uses banker's rounding here, so 2.5 with no fractional
                            // unit shows 2.
                            arg.MyQuantity = decimal.Round(arg.Quantity.HasValue ? arg.Quantity.Value : 0, (arg.Product.FractionalUnit) ? 2 : 0) + " " + arg.Product.Symbol;
                            InventoryAdjustment.InventoryAdjustmentDetails.Add(arg);
                            InventoryAdjustmentDetailButtonBorderColor = InventoryAdjustment.InventoryAdjustmentDetails.Any() ? "#4cc4ff" : "Red";
                            CalculateNetAmount();
                        });
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Turns the page into an add page for a copy. A fresh document dated today, with the
        /// currency from settings, is passed the current document through Populate and then becomes
        /// current, which re-runs ShowActionButtons through the setter. The page is made editable
        /// and the series list is reloaded.
        /// </summary>
        async void OnCopyInventoryAdjustment()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;

            PageTitle = "Add Stock Adjustment";

            var orgInventoryAdjustment = new InventoryAdjustment
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };

            orgInventoryAdjustment.Populate(InventoryAdjustment);
            InventoryAdjustment = orgInventoryAdjustment;

            IsEnabled = true;

            ResponseModel<string> response = await _inventoryAdjustmentService.GetSeries();
            SeriesList = response?.ModelList;

            InventoryAdjustment.InventoryAdjustmentDetails = InventoryAdjustment.InventoryAdjustmentDetails ?? new ObservableCollection<InventoryAdjustmentDetail>();
            foreach (var item in InventoryAdjustment.InventoryAdjustmentDetails)
            {
                // Rebuilds each row's quantity label with the same rounding rule the detail
                // handler uses.
                item.MyQuantity = decimal.Round(item.Quantity.HasValue ? item.Quantity.Value : 0, (item.Product.FractionalUnit) ? 2 : 0) + " " + item.Product.Symbol;

                InventoryAdjustmentDetailButtonBorderColor = InventoryAdjustment.InventoryAdjustmentDetails.Any() ? "#4cc4ff" : "Red";
            }

            Height = 0;
            // Called again after the rows are reset, so the buttons reflect the copied document in
            // its final state.
            ShowActionButtons();
            dialog.Hide();
        }

        /// <summary>
        /// Only switches the page into revise mode: it becomes editable, the title changes, the
        /// after-approval and copy/print buttons are hidden, and ShowReviseButton is set so the
        /// action sheet offers just Revise. Nothing is sent to the server here.
        /// </summary>
        async void OnOpenReviseInventoryAdjustment()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;

            PageTitle = "Revise Stock Adjustment";
            IsEnabled = true;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;

            dialog.Hide();
        }

        /*this object is sfpopuplayout object this's for display the content on popup*/
        async void OnSave(string actionType, object obj = null)
        {
            // actionType chooses both the service call and what happens after success. obj is the
            // popup layout used if the server refuses for stock or credit.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;

                bool isIventoryAdjustmentDetailsValidated = false;
                MasterGroupValidateToggle = false;
                //validate stockadjust child list
                isIventoryAdjustmentDetailsValidated = ValidateInventoryAdjustmentDetails();
                // Both checks run before the master-group test, so failing rows are marked red
                // even when a missing master group stops the save.
                var isInventoryAdjustmentPropertiesvalidate = InventoryAdjustment.ValidateProperties();

                // A required but missing master group raises its validation toggle and returns
                // before any server call.
                if (MasterGroupEnable && IsMasterGroupRequired && InventoryAdjustment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dlg.Hide();
                    IsBusy = false;
                    return;
                }
                else if (isInventoryAdjustmentPropertiesvalidate && isIventoryAdjustmentDetailsValidated && InventoryAdjustment.InventoryAdjustmentDetails.Any())
                {
                    // Reaching this point needs a valid header, valid rows and at least one row.
                    // An actionType not listed below leaves this empty response in place.
                    var response = new ResponseModel<InventoryAdjustment>();
                    switch (actionType)
                    {
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            // An Id above 0 means the server already holds the document, so it is
                            // edited; otherwise it is added.
                            if (InventoryAdjustment.Id > 0)
                            {
                                response = await _inventoryAdjustmentService.EditInventoryAdjustment(InventoryAdjustment);
                            }
                            else
                            {
                                response = await _inventoryAdjustmentService.AddInventoryAdjustment(InventoryAdjustment); ;
                            }
                            break;

                        case "SaveAndApprove":
                            if (InventoryAdjustment.Id > 0)
                            {
                                // AllowOutOfStock is false on a first attempt. It is true only
                                // when the save is resent from the out-of-stock popup.
                                response = await _inventoryAdjustmentService.UpdateAndApproveInventoryAdjustment(InventoryAdjustment, AllowOutOfStock);
                            }
                            else
                            {
                                response = await _inventoryAdjustmentService.AddAndApproveInventoryAdjustment(InventoryAdjustment, AllowOutOfStock);
                            }
                            break;
                        case "Revise":
                            // Revise always sends the existing document along with the current
                            // out-of-stock override.
                            response = await _inventoryAdjustmentService.ReviseInventoryAdjustment(InventoryAdjustment, AllowOutOfStock);
                            break;
                    }

                    // Both 201 Created and 200 OK count as success.
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        // The override is cleared after success, so the next save is checked for
                        // stock again.
                        AllowOutOfStock = false;
                        AllowOutOfStock = false;

                        switch (actionType)
                        {
                            case "SaveAndClose":
                                // The message name depends on the current document's Id, so the
                                // first save of a new document reports AddInventoryAdjustment and
                                // sends the server's model.
                                MessagingCenter.Send(this, (InventoryAdjustment.Id > 0) ? "UpdateInventoryAdjustment" : "AddInventoryAdjustment", response?.Model);
                                await _navigationService.NavigateToAsync<InventoryAdjustmentListViewModel>();
                                break;
                            case "SaveAndNew":
                                MessagingCenter.Send(this, InventoryAdjustment.Id > 0 ? "UpdateInventoryAdjustment" : "AddInventoryAdjustment", response?.Model);

                                // The old document's rows are cleared before a new, empty document
                                // replaces it.
                                InventoryAdjustment.InventoryAdjustmentDetails.Clear();
                                InventoryAdjustment = new InventoryAdjustment()
                                {
                                    Date = DateTime.Now.Date,
                                    CurrencyCode = _settingsService.CurrencyCodeSetting
                                };

                                // Must follow the new document's assignment, because these setters
                                // write onto whatever InventoryAdjustment currently is.
                                SelectedMasterGroup = null;
                                // On the new document this leaves AdjustmentTypeId at 0.
                                SelectedAdjustmentType = null;
                                InventoryAdjustment.InventoryAdjustmentDetails = InventoryAdjustment.InventoryAdjustmentDetails ?? new ObservableCollection<InventoryAdjustmentDetail>();
                                Height = 0;
                                ShowActionButtons();
                                break;
                            case "SaveAndContinue":
                                MessagingCenter.Send(this, (InventoryAdjustment.Id > 0) ? "UpdateInventoryAdjustment" : "AddInventoryAdjustment", response?.Model);

                                PageTitle = "Edit Stock Adjustment";
                                // Keeps the locally chosen date. The server's model replaces the
                                // document, which re-runs ShowActionButtons with its new Id, and
                                // the saved date is then written back onto it.
                                DateTime date = InventoryAdjustment.Date;
                                InventoryAdjustment = response.Model;
                                InventoryAdjustment.Date = date;

                                _dialogService.ShowToast("Record has been saved successfully");

                                InventoryAdjustment.InventoryAdjustmentDetails = InventoryAdjustment.InventoryAdjustmentDetails ?? new ObservableCollection<InventoryAdjustmentDetail>();
                                foreach (var item in InventoryAdjustment.InventoryAdjustmentDetails)
                                {
                                    item.MyQuantity = decimal.Round(item.Quantity.HasValue ? item.Quantity.Value : 0, (item.Product.FractionalUnit) ? 2 : 0) + " " + item.Product.Symbol;
                                    InventoryAdjustmentDetailButtonBorderColor = InventoryAdjustment.InventoryAdjustmentDetails.Any() ? "#4cc4ff" : "Red";
                                }
                                ShowActionButtons();
                                break;
                            case "SaveAndApprove":
                                MessagingCenter.Send(this, (InventoryAdjustment.Id > 0) ? "UpdateInventoryAdjustment" : "AddInventoryAdjustment", response?.Model);

                                // The returned status is copied onto the current document before
                                // leaving the page.
                                InventoryAdjustment.Status = response.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                            case "Revise":
                                // A revision is broadcast under its own message name, separate
                                // from add and update.
                                MessagingCenter.Send(this, "ReviseInventoryAdjustment", response?.Model);
                                InventoryAdjustment.Status = response.Model.Status;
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

                        // The out-of-stock case is detected by searching the raw error JSON for
                        // the message text. The same JSON is then parsed into the per-item list
                        // shown in the popup grid.
                        if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                        {
                            OutOfStockErrorModel errorModel = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);

                            ConfirmationPopupTitle = "Quantity is out of stock";
                            ShowConfirmationPopupGrid = true;
                            ShowConfirmationPopupContent = false;
                            ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                            OutOfStockItems = errorModel.List.ToList();
                            foreach (var item in OutOfStockItems)
                            {
                                // Strips the fixed prefix so only the quantity text stays. With
                                // ProductName Bolt, "Out of stock, Bolt available quantity is 5"
                                // becomes "5"; a message without that exact prefix is left
                                // unchanged.
                                item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                            }
                            SfPopupLayout confirmationPopup = (obj as SfPopupLayout);
                            // Without a popup layout the refusal is only shown as a toast. The
                            // using block still disposes the loading dialog on return.
                            if (confirmationPopup == null)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            // Accepting retries the action that was refused, Revise or
                            // SaveAndApprove, with AllowOutOfStock set and this popup layout kept.
                            if (actionType == "Revise")
                                confirmationPopup.PopupView.AcceptCommand = new Command(() => OnConfirmReviseAllowStock(confirmationPopup));
                            else
                                confirmationPopup.PopupView.AcceptCommand = new Command(() => OnConfirmSaveAndApproveAllowStock(confirmationPopup));
                            // Accepting the popup retries the refused action with the stock
                            // override set.
                            confirmationPopup.PopupView.IsFullScreen = true;
                            confirmationPopup.Show();
                            return;
                        }
                        else if (response.ResponseError != null && response.ResponseError.Contains("greater than customer credit limit"))
                        {
                            // The credit-limit refusal shows the server's own text instead of the
                            // item grid.
                            ConfirmationPopupTitle = "Out Of Credit Limit";
                            ConfirmationPopupContent = response.ResponseError + " Are you sure to continue?";
                            ShowConfirmationPopupGrid = false;
                            ShowConfirmationPopupContent = true;
                            SfPopupLayout confirmationPopup = (obj as SfPopupLayout);
                            if (confirmationPopup == null)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            // The method itself is the accept command, so whatever parameter the
                            // popup passes to that command becomes obj in OnSave.
                            confirmationPopup.PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowCreditLimit);
                            confirmationPopup.PopupView.IsFullScreen = true;
                            confirmationPopup.Show();
                            return;
                        }
                        else if (response.ResponseError != null || response.Errors != null)
                        {
                            // For any other failure the server's error text is shown if present;
                            // otherwise the error list is joined with commas.
                            _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : String.Join(",", response.Errors?.ToList()));
                        }
                    }
                }
                else
                {
                    // Validation failed or the list is empty: the border colour turns Red when
                    // there are no rows, and the page stays as it is.
                    InventoryAdjustmentDetailButtonBorderColor = InventoryAdjustment.InventoryAdjustmentDetails.Any() ? "#4cc4ff" : "Red";
                    dlg.Hide();
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Clears every row's error mark first, so rows fixed since the last attempt lose their red
        /// border. It then checks all rows without stopping at the first failure, so each bad row
        /// is flagged. An empty list returns true; OnSave checks for emptiness separately.
        /// </summary>
        bool ValidateInventoryAdjustmentDetails()
        {
            bool isInventoryAdjustmentDetailsValidated = true;
            foreach (var item in InventoryAdjustment.InventoryAdjustmentDetails)
            {
                item.BorderColor = "Transparent";
                item.DisplayError = false;

                if (!item.ValidateProperties())
                {
                    item.BorderColor = "Red";
                    item.DisplayError = true;
                    isInventoryAdjustmentDetailsValidated = false;
                }
            }

            return isInventoryAdjustmentDetailsValidated;
        }

        void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            // Sets the stock override and repeats SaveAndApprove with the same popup layout, so a
            // further refusal can reuse that layout.
            AllowOutOfStock = true;
            AllowOutOfStock = true;
            OnSave("SaveAndApprove", obj);
        }

        void OnConfirmReviseAllowStock(object obj)
        {
            // Sets the stock override and repeats Revise with the same popup layout.
            AllowOutOfStock = true;
            OnSave("Revise", obj);
        }

        void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            // Sets the credit-limit override and repeats SaveAndApprove.
            AllowCreditLimit = true;
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Downloads the PDF. A null stream ends early. Otherwise the stream is copied into a
        /// MemoryStream and handed to the platform ISave service under the name
        /// "InventoryAdjustment-" plus Number plus ".pdf".
        /// </summary>
        async void OnPDFInventoryAdjustment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;

                var pdfStream = await GetPdfStreamAsync();
                if (pdfStream == null)
                {
                    IsBusy = false;
                    return;
                }

                var pdf = new MemoryStream();
                pdfStream.CopyStream(pdf);

                var downloadService = DependencyService.Get<ISave>();
                downloadService.Save("InventoryAdjustment-" + InventoryAdjustment.Number + ".pdf", "application/pdf", pdf);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches and copies the PDF exactly as the download does, but passes it to ISave.Send
        /// instead of Save.
        /// </summary>
        async void OnSendInventoryAdjustment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;

                var pdfStream = await GetPdfStreamAsync();
                if (pdfStream == null)
                {
                    IsBusy = false;
                    return;
                }

                var pdf = new MemoryStream();
                pdfStream.CopyStream(pdf);

                var downloadService = DependencyService.Get<ISave>();
                downloadService.Send("InventoryAdjustment-" + InventoryAdjustment.Number + ".pdf", "application/pdf", pdf);

                IsBusy = false;
            }
        }

        async Task<Stream> GetPdfStreamAsync()
        {
            // The relative path is built from the active company, the branch and the document Id,
            // so it only addresses a document that has already been saved.
            Uri u = new Uri($"/api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/inventoryAdjustments/{InventoryAdjustment.Id}/Pdf", UriKind.Relative);
            HttpRequestMessage mes = new HttpRequestMessage(HttpMethod.Get, u);
            return await ReadPdfStreamAsync(client.SendAsync(mes));
        }

        /// <summary>
        /// Approving is a SaveAndApprove, so any current edits are validated and saved together
        /// with the approval.
        /// </summary>
        void OnMarkAsApproved(object obj)
        {
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Marks the document pending on the server by Id. On success it sets the local status,
        /// broadcasts the document and goes back; on failure it hides the dialog and shows the
        /// error text.
        /// </summary>
        async void OnMarkAsPending()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();

            var response = await _inventoryAdjustmentService.MarkAsPendingInventoryAdjustment(InventoryAdjustment.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                InventoryAdjustment.Status = InventoryAdjustmentStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingInventoryAdjustment", InventoryAdjustment);

                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;

                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : String.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Voids the document on the server by Id. On success it sets the local status to Void,
        /// broadcasts the document and goes back; on failure it shows the error as a toast.
        /// </summary>
        async void OnMarkAsVoid()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();

            var response = await _inventoryAdjustmentService.MarkAsVoidInventoryAdjustment(InventoryAdjustment.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                InventoryAdjustment.Status = InventoryAdjustmentStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidInventoryAdjustment", InventoryAdjustment);

                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;

                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : String.Join(",", response.Errors?.ToList()));
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the lookup lists before handling data, because the selection lookups below search
        /// those lists.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Stock Adjustment";
                IsEnabled = true;

                var getAdjustmentTypesResponse = await _adjustmentTypesService.GetAdjustmentTypes();
                AdjustmentTypesList = getAdjustmentTypesResponse?.ModelList;

                var response = await _inventoryAdjustmentService.GetSeries();
                SeriesList = response?.ModelList;

                // Master groups are fetched only when the feature is on. Otherwise
                // MasterGroupsList stays null and the later lookup yields null.
                if (MasterGroupEnable)
                {
                    var masterGroupResponse = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupResponse?.ModelList;
                }

                if (data != null)
                {
                    PageTitle = "Edit Stock Adjustment";
                    // data must be an InventoryAdjustment. Only its Id is used to fetch the full
                    // document, and the passed object is kept when the response or its model is
                    // null.
                    var inventoryAdjustmentResponse = await _inventoryAdjustmentService.GetInventoryAdjustment(((InventoryAdjustment)data).Id);
                    InventoryAdjustment = inventoryAdjustmentResponse?.Model ?? (InventoryAdjustment)data;

                    // Any status above Pending gets the plain title instead of the edit title.
                    if (InventoryAdjustment.Status > InventoryAdjustmentStatus.Pending)
                    {
                        PageTitle = "Stock Adjustment";
                    }

                    // Approved and later statuses make the page read-only, which also blocks
                    // opening detail rows.
                    if (InventoryAdjustment.Status >= InventoryAdjustmentStatus.Approved)
                    {
                        IsEnabled = false;
                    }

                    // Runs after the document is assigned, because the setters write onto the
                    // current document. When no type matches, the setter stores 0 as
                    // AdjustmentTypeId.
                    SelectedAdjustmentType = AdjustmentTypesList?.Find(a => a.Id == InventoryAdjustment?.AdjustmentTypeId);
                    if (InventoryAdjustment?.MasterGroupId != null)
                    {
                        SelectedMasterGroup = MasterGroupsList?.Find(a => a.Id == InventoryAdjustment?.MasterGroupId);
                    }
                }
                else
                {
                    // A new document is given the server's proposed number; when the call returns
                    // null, Number becomes null.
                    var adjustmentToNumber = InventoryAdjustment;
                    var generateNumberResponse = await _inventoryAdjustmentService.GetProposedNumber();
                    adjustmentToNumber.Number = generateNumberResponse?.JsonResult;
                }

                // Both paths end with a non-null row collection, so the detail handlers and
                // CalculateNetAmount always have a list to work on.
                InventoryAdjustment.InventoryAdjustmentDetails = InventoryAdjustment?.InventoryAdjustmentDetails ?? new ObservableCollection<InventoryAdjustmentDetail>();
            }
        }
        #endregion
    }
}
