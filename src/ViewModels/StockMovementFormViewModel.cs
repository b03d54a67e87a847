/*
 * Lets the user edit one stock movement: its source and target warehouses, its detail lines, and
 * saving it through the stock movement service. InitializeAsync loads the warehouse list first.
 * For an edit it then reloads the movement and selects its warehouses; for a new movement it
 * fetches a proposed number. Detail lines come back from the detail form as a message and are
 * matched by GUID, so an edited line replaces its old entry. On a successful save, the form sends
 * "AddStockMovement" or "UpdateStockMovement" with the service's returned model and navigates
 * back.
 */
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Acr.UserDialogs;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Color = System.Drawing.Color;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    class StockMovementFormViewModel : ViewModelBase
    {

        #region private members
        private readonly IStockMovementService _stockMovementService;
        private readonly IWarehouseService _warehouseService;

        private StockMovement stockMovement;
        /// <summary>
        /// Row position of the detail line last swiped, set by OnSwipe. It is -1 when the swipe
        /// sends no arguments, and the delete command then does nothing. It starts at 0 until the
        /// first swipe.
        /// </summary>
        public int ItemIndex { get; set; }
        public StockMovement StockMovement
        {
            get { return stockMovement; }
            set { SetProperty(ref stockMovement, value); }
        }

        /// <summary>
        /// Border colour of the detail-lines button: "#40dcb2" when the movement has at least one
        /// line, "Red" when it has none. It is set each time a line arrives and when a save is
        /// refused. It stays null until one of those happens.
        /// </summary>
        private string stockMovementDetailButtonBorderColor;
        public string StockMovementDetailButtonBorderColor
        {
            get { return stockMovementDetailButtonBorderColor; }
            set { SetProperty(ref stockMovementDetailButtonBorderColor, value); }
        }

        #region From Warehouse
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
                // The setter writes Id and object into the current StockMovement, so StockMovement
                // must already be the instance being edited. Setting null stores FromId 0.
                SetProperty(ref selectedFromWarehouse, value);
                StockMovement.FromId = selectedFromWarehouse != null ? selectedFromWarehouse.Id : 0;
                StockMovement.From = selectedFromWarehouse;
            }
        }
        #endregion

        #region To Warehouse
        private Warehouse selectedToWarehouse;
        public Warehouse SelectedToWarehouse
        {
            get { return selectedToWarehouse; }
            set
            {
                // Same as the source warehouse: null stores ToId 0, and the write goes into
                // whatever StockMovement holds at that moment.
                SetProperty(ref selectedToWarehouse, value);
                StockMovement.ToId = selectedToWarehouse != null ? selectedToWarehouse.Id : 0;
                StockMovement.To = selectedToWarehouse;
            }
        }
        #endregion
        #endregion

        #region constructor
        /// <summary>
        /// A new movement starts dated today with the time dropped, and with an empty detail
        /// collection so lines can be added before InitializeAsync finishes.
        /// </summary>
        public StockMovementFormViewModel(
              IConnectionService connectionService,
              INavigationService navigationService,
              IDialogService dialogService,
              ISettingsService settingService,
              IStockMovementService stockMovementService,
              IWarehouseService warehouseService,
              IAttachmentService mediaAttachmentService) : base(
                  connectionService,
                  navigationService,
                  dialogService,
                  settingService)
        {
            //create an instance of  StockMovement
            StockMovement = new StockMovement { Date = DateTime.Now.Date };

            //StockMovementDetails
            StockMovement.StockMovementDetails = StockMovement.StockMovementDetails ?? new ObservableCollection<StockMovementDetail>();

            //register the UpdateStockMovementDetailList Messages
            MessagingCenter.Unsubscribe<StockMovementDetailFormViewModel, StockMovementDetail>(this, MessagingConstants.UpdateStockMovementDetailList);
            // Unsubscribing right before keeps this instance from holding two handlers for the
            // same message.
            MessagingCenter.Subscribe<StockMovementDetailFormViewModel, StockMovementDetail>(this, MessagingConstants.UpdateStockMovementDetailList, async (sender, arg) =>
            {
                // Lines are compared by StockMovementDetialGUID, which the detail form sets on
                // every line it opens or saves. A match is removed and the incoming copy added, so
                // an edited line moves to the end of the list. A line with no match is simply
                // appended.
                var serviceRequestDetailItem = StockMovement.StockMovementDetails.ToList()?.Find(a => a.StockMovementDetialGUID == arg.StockMovementDetialGUID);

                if (serviceRequestDetailItem != null)
                {
                    StockMovement.StockMovementDetails.Remove(serviceRequestDetailItem);
                }
                StockMovement.StockMovementDetails.Add(arg);

                //Set the button border color of stock movement details
                StockMovementDetailButtonBorderColor = StockMovement.StockMovementDetails.Any() ? "#40dcb2" : "Red";
            });

            _stockMovementService = stockMovementService;
            _warehouseService = warehouseService;
        }
        #endregion

        #region commands 
        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveStockMovement);

        public ICommand CancelCommand => new Command(OnCancelStockMovement);

        public ICommand StockMovementDetailCommand => new Command<ItemTappedEventArgs>(OnStockMovementDetail);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        public ICommand DeleteCommand => new Command<object>(OnDeleteStockMovementDetail);
        public ICommand ToWarehouseChangeCommand => new Command<SelectionChangedEventArgs>(towWarehouseChange);
        /// <summary>
        /// Clearing the combo text clears the selection, which sets ToId to 0. Any other value
        /// changes nothing here.
        /// </summary>
        void towWarehouseChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedToWarehouse = null;
            }
        }

        /// <summary>
        /// Removes the line at ItemIndex from the local collection only. Nothing reaches the
        /// service until the whole movement is saved.
        /// </summary>
        async void OnDeleteStockMovementDetail(object obj)
        {
            if (ItemIndex != -1)
            {
                var deleteItem = StockMovement.StockMovementDetails[ItemIndex];
                if (deleteItem != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        StockMovement.StockMovementDetails.Remove(deleteItem);
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        public ICommand FromWarehouseChangeCommand => new Command<SelectionChangedEventArgs>(fromWarehouseChange);
        void fromWarehouseChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedFromWarehouse = null;
            }
        }
        #endregion

        #region Functions 

        /// <summary>
        /// e.ItemIndex is the row position in the list view, which is the same position used to
        /// index StockMovementDetails on delete.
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

        async void OnCancelStockMovement()
        {
            using (var dlg = _dialogService.Loading("Loading"))
                await _navigationService.NavigateBackAsync();
        }
        /// <summary>
        /// Opens the detail form for a tapped "Record" row, passing its line. With null arguments
        /// it passes null, which the detail form treats as adding a new line. Taps on other item
        /// types are ignored.
        /// </summary>
        async void OnStockMovementDetail(ItemTappedEventArgs stockMovementDetail)
        {
            if (stockMovementDetail == null || stockMovementDetail.ItemType.ToString() == "Record")
            {
                using (var dlg = _dialogService.Loading("Loading"))
                {
                    dlg.Show();
                    IsBusy = true;
                    await _navigationService.NavigateToAsync<StockMovementDetailFormViewModel>(stockMovementDetail?.ItemData as StockMovementDetail);
                    IsBusy = false;
                    dlg.Hide();
                }
            }
        }
        /// <summary>
        /// The movement is sent only when its properties validate and it has at least one line. Id
        /// greater than 0 means an existing movement, which is edited; otherwise it is added.
        /// </summary>
        async void OnSaveStockMovement()
        {
            IProgressDialog progressdialog = _dialogService.Loading("Loading");
            progressdialog.Show();
            IsBusy = true;
            if (StockMovement.ValidateProperties() && StockMovement.StockMovementDetails.Any())
            {
                ResponseModel<StockMovement> response;

                if (StockMovement.Id > 0)
                {
                    response = await _stockMovementService.EditStockMovement(StockMovement);
                }
                else
                {
                    response = await _stockMovementService.AddStockMovement(StockMovement);
                }

                // Created and OK both count as success. Any other status shows ResponseError, or
                // else the Errors joined by commas, as a toast.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name follows Id, and the list page reloads on either message.
                    MessagingCenter.Send(this, (StockMovement.Id > 0) ? "UpdateStockMovement" : "AddStockMovement", response?.Model);

                    await _navigationService.NavigateBackAsync();
                    progressdialog.Hide();
                }
                else
                {
                    progressdialog.Hide();
                    IsBusy = false;

                    if (response.ResponseError != null || response.Errors != null)
                    {
                        _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                // When the save is refused, the button border turns red if there are no lines,
                // which shows why.
                StockMovementDetailButtonBorderColor = StockMovement.StockMovementDetails.Any() ? "#40dcb2" : "Red";
                progressdialog.Hide();
            }

        }
        #endregion

        #region IntializeAsync Override
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                //set the title
                PageTitle = (data == null) ? "Add Stock Movement" : "Edit Stock Movement";

                //set the data
                ResponseModel<Warehouse> warehouseResponse = await _warehouseService.GetWarehouses();
                // One warehouse list feeds both the source and the target combo.
                FromWarehouseList = warehouseResponse?.ModelList;

                if (data != null)
                {
                    // Editing reloads the full movement by Id, falling back to the list item
                    // passed in. It must be assigned before the warehouses below, whose setters
                    // write into it.
                    ResponseModel<StockMovement> stockMovementResponse = await _stockMovementService.GetStockMovement(((StockMovement)data).Id);
                    StockMovement = stockMovementResponse?.Model ?? (StockMovement)data;
                    // Warehouses are matched by Id. No match gives null, which stores Id 0 in the
                    // movement.
                    SelectedFromWarehouse = FromWarehouseList?.Find(a => a.Id == StockMovement?.FromId);
                    SelectedToWarehouse = FromWarehouseList?.Find(a => a.Id == StockMovement?.ToId);
                }
                else
                {
                    // A new movement takes its number from the JsonResult of the proposed-number
                    // call. It is null if the response is null.
                    ResponseModel<StockMovement> proposedNumberResponse = await _stockMovementService.GetProposedNumber();
                    StockMovement.Number = proposedNumberResponse?.JsonResult;
                }
                // A reloaded movement may arrive without a detail collection, so an empty one is
                // created for the message handler and delete to use.
                StockMovement.StockMovementDetails = StockMovement?.StockMovementDetails ?? new ObservableCollection<StockMovementDetail>();
            }
        }
        #endregion
    }
}
