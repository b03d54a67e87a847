/*
 * Collects the serial numbers for one product on a document, checks each one against stock, and
 * hands the finished set back through MessagingCenter. InitializeAsync reads the document type,
 * document id, quantity, warehouse and product from a tuple, then validates and lists any serials
 * passed in with it. Typed scans are added through OnAddSerialNumberCommandAsync, which enforces a
 * minimum length, rejects duplicates and stops at ScanQuantity. Swipe and delete remove an entry
 * by its list position. SerialNumber.ScannedCount is kept equal to the number of listed entries,
 * and the quota check depends on it.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class SerialNumberViewModel : ViewModelBase
    {

        private readonly IProductService _productService;
        #region Constructor

        public SerialNumberViewModel(IConnectionService connectionService, 
            INavigationService navigationService, 
            IDialogService dialogService,
            ISettingsService settingService,
            IProductService productService)
            : base(connectionService, navigationService, dialogService,settingService)
        {
            
            // The model and its detail list are created here so that InitializeAsync and the
            // commands can add entries without null checks.
            SerialNumber = new SerialNumber();
            SerialNumber.SerialnumberdetailList =new ObservableCollection<SerialNumberDetails>();
            _productService= productService;
        }
              

        #endregion

        #region Public Commands

        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteSerialNumber);

            }
        }

      
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);


        /// <summary>
        /// Holds the list position of the last swiped entry; -1 means no entry is selected.
        /// </summary>
        public int ItemIndex { get; set; }

        private SerialNumber serialNumber;
        public SerialNumber SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value, "SerialNumber"); }
        }
        private string scannedSerial;
        public string ScannedSerial
        {
            get { return scannedSerial; }
            set {
                // The change notification is raised even when the value is the same, so clearing
                // the entry to "" always updates the view.
                scannedSerial = value;
                OnPropertyChanged("ScannedSerial");
            }
        }

        public ICommand AddSerialNumberCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(async (o) =>
                {
                    await OnAddSerialNumberCommandAsync(o);
                });
            }
        }
        public ICommand SaveCommand
        {
            get
            {
                return new Command(OnSaveSerialNumbers);
            }
        }

        private async void OnSaveSerialNumbers()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            // Sends the whole SerialNumber model, including every listed entry, to whichever
            // subscriber handles ScanSerialNumbersforProduct.
            MessagingCenter.Send(this, MessagingConstants.ScanSerialNumbersforProduct, SerialNumber);
            dlg.Hide();
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// On swipe to reveal the options to delete
        /// </summary>
        //  only items available on the page can be deleted.
        private void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // Stores the row's position, which OnDeleteSerialNumber uses as an index into the
                // detail list.
                ItemIndex = e.ItemIndex;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        private void OnDeleteSerialNumber(object obj)
        {
            if (ItemIndex != -1)
            {
                // The entry is looked up by index, so ItemIndex must still point inside the list
                // when delete runs.
                var data = SerialNumber.SerialnumberdetailList[ItemIndex];
                if (data != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SerialNumber.SerialnumberdetailList.Remove(data);
                        // Decreasing the count keeps it equal to the list size, which frees one
                        // slot under ScanQuantity.
                        SerialNumber.ScannedCount--;
                        _dialogService.ShowToast("Serial Number deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }

        }
        private async Task OnAddSerialNumberCommandAsync(ItemTappedEventArgs Detail)
        {
            // Null means nothing has been entered yet. An empty string instead fails the length
            // check below with the minimum-length message.
            if (ScannedSerial != null)
            {
                if (ScannedSerial.Length < 3)
                {
                    await _dialogService.ShowDialog("Minimum 3 Characters are required.", "Alert", "Ok");
                    ScannedSerial = "";
                    return;
                }
                // The duplicate check compares whole strings exactly and is case-sensitive, so
                // "ab1" and "AB1" count as different serials.
                if (SerialNumber.SerialnumberdetailList.Any(x => x.SerialNumber == ScannedSerial)) {
                    await _dialogService.ShowDialog("Serial # already Scanned.", "Duplicate Scan", "Ok");
                    ScannedSerial = "";
                    return;
                }
                // New scans are accepted only while the scanned count is below the quota. With
                // ScanQuantity 5 and 5 already scanned, 5 > 5 is false, so the quota message is
                // shown.
                if (SerialNumber.ScanQuantity > SerialNumber.ScannedCount)
                {
                    if (string.IsNullOrEmpty(ScannedSerial))
                    {
                       return;
                    }
                    // The serial is validated with the server before it is added, but it is listed
                    // whether or not it turns out to be available.
                    Tuple<string, string> returnvalue = await validateSerialNumberAsync(ScannedSerial);
                    if (ScannedSerial.Length < 3)
                    {
                        return;
                    }


                        SerialNumber.SerialnumberdetailList.Add(new SerialNumberDetails { 
                        SerialNumber = ScannedSerial ,
                        IsAvailable = returnvalue.Item1,
                        fontcolor = returnvalue.Item2
                    });
                    SerialNumber.ScannedCount++;
                }
                else {
                    await _dialogService.ShowDialog("Product serial number quantity reached.", "Alert", "Ok");
                }
                // The entry is cleared after both a successful add and a quota refusal, ready for
                // the next scan.
                ScannedSerial = "";
            }
            else {
                await _dialogService.ShowDialog("Please enter any serial number to add.", "Alert", "Ok");
            }
        }

        /// <summary>
        /// Returns a pair of an availability label and a text colour. A "No Content" reason phrase
        /// means the serial is unknown, which counts as unavailable. Otherwise the serial is
        /// available when quantity in hand is above zero. The first group of document types shows
        /// available serials in #ff6780 and unavailable ones in #5de191, and the second group swaps
        /// these colours. Matching on document type is exact and case-sensitive, and any unlisted
        /// type gets an empty label and colour.
        /// </summary>
        private async Task<Tuple<string, string>> validateSerialNumberAsync(string serialnumber)
        {
            var serialNumberResult = await _productService.ValidateSerialNumber(SerialNumber.ProductId,
                SerialNumber.WarehouseId,serialnumber);
            bool isAvailable;
            if (serialNumberResult.ReasonPhrase == "No Content")
            {
                isAvailable = false;

            }
            else
            {
                isAvailable = serialNumberResult.Model.QuantityInHand > decimal.Zero;
                
            }
            string text = "";
            string hColor = "";
            switch (SerialNumber.DocumentType)
            {
                case "purchaseReceipt":
                case "purchaseinvoice":
                case "salereturn":
                case "inventoryadjustment":
                case "transferin":
                    text = isAvailable ? "Available" : "Not Available";
                    hColor = isAvailable ? "#ff6780" : "#5de191";
                    break;
                case "transferout":
                case "saleinvoice":
                case "purchasereturn":
                case "saledelivery":
                    text = isAvailable ? "Available" : "Not Available";
                    hColor = isAvailable ? "#5de191" : "#ff6780";
                    break;
            }

            return new Tuple<string, string>(text, hColor);

        }


        public override async Task InitializeAsync(object data)
        {
            // The cast needs exactly this tuple shape. The quantity must not be null, because
            // .Value throws InvalidOperationException for a null value. A null warehouse id
            // becomes 0.
            var ScanData = ((Tuple<string,string,int, decimal?, int?,int>)data);//scanned value, document type, document id, quantity, warehouse id, product id

            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsEnabled = true;
                PageTitle = "Scan Serial Number";
                SerialNumber.DocumentId = ScanData.Item3;
                SerialNumber.DocumentType = ScanData.Item2;
                SerialNumber.ScanQuantity = ScanData.Item4.Value;
                SerialNumber.WarehouseId = ScanData.Item5.HasValue? ScanData.Item5.Value : 0;
                SerialNumber.ProductId = ScanData.Item6;
                if (!string.IsNullOrEmpty(ScanData.Item1)){
                     // Input is split only when a pipe appears after the first character. For
                     // example, "A1|B2 | C3" gives "A1", "B2" and "C3" after trimming, while "|A1"
                     // is kept as one serial.
                     if (ScanData.Item1.IndexOf("|") >0)                    {
                        string[] sNumber = ScanData.Item1.Split('|');
                        if (sNumber.Length > 0)
                        {
                            foreach (string item in sNumber)
                            {
                                // Serials passed in here are validated but skip the length,
                                // duplicate and quota checks that typed scans go through.
                                Tuple<string, string> returnvalue =await validateSerialNumberAsync(item.Trim());
                                SerialNumber.SerialnumberdetailList.Add(new SerialNumberDetails
                                {
                                    SerialNumber = item.Trim(),
                                    IsAvailable = returnvalue.Item1,
                                    fontcolor = returnvalue.Item2
                                });
                            }


                        }
                    }
                    else
                    {
                        Tuple<string, string> returnvalue = await validateSerialNumberAsync(ScanData.Item1);
                        SerialNumber.SerialnumberdetailList.Add(new SerialNumberDetails { SerialNumber = ScanData.Item1 
                            , IsAvailable = returnvalue.Item1,
                            fontcolor = returnvalue.Item2
                        });
                    }
                }
                // The count is set from the list after loading, so entries passed in count against
                // ScanQuantity.
                SerialNumber.ScannedCount = SerialNumber.SerialnumberdetailList.Count;
            }

           
        }

        #endregion
    }
}
