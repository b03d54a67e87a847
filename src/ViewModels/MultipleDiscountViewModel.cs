/*
 * Drives a form that adds one discount entry to a document's list of discounts and then publishes
 * the result. InitializeAsync must run first. It unpacks the caller's tuple into the document
 * fields and the Temp* limits, loads the discounts, picks the default one and calls DiscountType
 * to choose which input is shown. The picker commands keep SelectedDiscount and
 * MultipleDiscount.discountType in step with the UI. SaveCommand turns the entered value into a
 * DiscountModel, recomputes the total and sends the whole MultipleDiscount through MessagingCenter
 * under AddMultipleDiscount. All state lives on the MultipleDiscount instance created in the
 * constructor.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    public class MultipleDiscountViewModel : ViewModelBase
    {
        public int ItemIndex { get; set; }
        /// <summary>
        /// Starts at 1 so that the first call to OnDiscountTypeChange only clears it to 0 and
        /// changes nothing; every later call applies the chosen type.
        /// </summary>
        public int Flags { get; set; } = 1;
        private readonly IDiscountService _discountService;
        private MultipleDiscount multipleDiscount;
        public MultipleDiscount MultipleDiscount { get => multipleDiscount; set => SetProperty(ref multipleDiscount, value); }

        private List<Discount> discountList;
        public List<Discount> DiscountList
        {
            get => discountList;
            set => SetProperty(ref discountList, value);
        }

        private Discount selectedDiscount;

        /// <summary>
        /// Every assignment is copied onto MultipleDiscount.Discount, including the default chosen
        /// in InitializeAsync and null from an empty picker, so the model carries the current
        /// choice.
        /// </summary>
        public Discount SelectedDiscount
        {
            get => selectedDiscount;
            set
            {
                SetProperty(ref selectedDiscount, value);
                MultipleDiscount.Discount = SelectedDiscount;
            }
        }
        private decimal _TempGrossAmount;

        /// <summary>
        /// Gross amount that a percentage is taken of when saving; it is set from the third tuple
        /// item.
        /// </summary>
        public decimal TempGrossAmount
        {
            get { return _TempGrossAmount; }
            set { SetProperty(ref _TempGrossAmount, value); }
        }

        private decimal? _TempQuantity;

        /// <summary>
        /// Quantity multiplied by the per-unit price for a "dp" discount; a null value makes that
        /// amount zero.
        /// </summary>
        public decimal? TempQuantity
        {
            get { return _TempQuantity; }
            set { SetProperty(ref _TempQuantity, value); }
        }

        private decimal? _TempDiscountInPercent;

        /// <summary>
        /// Upper bound for an entered percentage; InitializeAsync sets it to 100 when the caller
        /// passes null.
        /// </summary>
        public decimal? TempDiscountInPercent
        {
            get { return _TempDiscountInPercent; }
            set { SetProperty(ref _TempDiscountInPercent, value); }
        }


        private decimal? _TempDiscountAmount;

        /// <summary>
        /// Upper bound for an entered fixed amount; InitializeAsync sets it to zero when the caller
        /// passes null.
        /// </summary>
        public decimal? TempDiscountAmount
        {
            get { return _TempDiscountAmount; }
            set { SetProperty(ref _TempDiscountAmount, value); }
        }
        public MultipleDiscountViewModel(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, ISettingsService settingService,
            IDiscountService discountService) : base(connectionService, navigationService, dialogService, settingService)
        {
            MultipleDiscount = new MultipleDiscount();
            _discountService = discountService;
        }
        public ICommand DiscountChangeCommand => new Command<SelectionChangedEventArgs>(OnDiscountChange);
        /// <summary>
        /// Maps the picker's text back to a Discount by Name, taking the first match, or null when
        /// no name matches; an empty value clears the selection instead.
        /// </summary>
        private void OnDiscountChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDiscount = null;
                return;
            }
            SelectedDiscount = DiscountList.Find(x => x.Name == e.Value.ToString());
        }

        public ICommand SaveCommand => new Command(OnSaveMultipleDiscount);
         
        public ICommand DiscountTypeChangeCommand => new Command<SelectionChangedEventArgs>(OnDiscountTypeChange);
        /// <summary>
        /// Zeroes the fields of the types not chosen and switches which input is visible: "%" keeps
        /// the percentage, "amt" keeps the amount, and any other value is treated as the price
        /// type. Example: with Flags at 1, a first event choosing "amt" only sets Flags to 0, so
        /// the "%" state from InitializeAsync stays; choosing "amt" again then zeroes percent,
        /// price and DiscountAmount and shows the amount input.
        /// </summary>
        private void OnDiscountTypeChange(SelectionChangedEventArgs e)
        {
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    MultipleDiscount.DiscountInAmount = decimal.Zero;
                    MultipleDiscount.DiscountInPrice = decimal.Zero;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                else if (e.Value == "amt")
                {
                    MultipleDiscount.DiscountInPercent = decimal.Zero;
                    MultipleDiscount.DiscountInPrice = decimal.Zero;
                    MultipleDiscount.DiscountAmount = decimal.Zero;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    MultipleDiscount.DiscountInPercent = decimal.Zero;
                    MultipleDiscount.DiscountInAmount = decimal.Zero;
                    MultipleDiscount.DiscountAmount = decimal.Zero;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }

                MultipleDiscount.discountType = (string)e.Value;
            }

            // Placed after the apply block, so the call that clears the flag is itself skipped.
            if (Flags == 1)
            {
                Flags = 0;
            }
        }
        /// <summary>
        /// Builds at most one new DiscountModel from the current type and value and appends it,
        /// except that "dp" replaces all existing entries. flag records whether an entry was added.
        /// The message is sent only when both it and the model validation succeed, and the loading
        /// dialog is hidden on either path.
        /// </summary>
        private async void OnSaveMultipleDiscount()
        {
            // Percentages are entered as whole numbers, so they are divided by 100.
            int multiplers = 100;
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            var flag = false;
            var successFlag = MultipleDiscount.ValidateProperties();

            if (MultipleDiscount.SelectedDiscounts.Count == 0)
                MultipleDiscount.SelectedDiscounts = new System.Collections.ObjectModel.ObservableCollection<DiscountModel>();
            var selectedValue = new DiscountModel();
            // The Id comes from the selected discount, or stays at its default when none is
            // selected.
            selectedValue.Id = SelectedDiscount != null ? SelectedDiscount.Id : default;

            // Nothing is added when no discount is selected or the entered value is not positive;
            // flag then stays false and no message is sent.
            if (SelectedDiscount != null && MultipleDiscount.discountType == "%")
            {
                if (MultipleDiscount.DiscountInPercent > 0)
                {
                    // Accepted only up to TempDiscountInPercent; a larger value shows a toast and
                    // adds nothing.
                    if (MultipleDiscount.DiscountInPercent <= TempDiscountInPercent)
                    {
                        flag = true;
                        selectedValue.DiscountInPercent = MultipleDiscount.DiscountInPercent;
                        selectedValue.discountType = Enumerations.DiscountType.Percent;
                        // Example: DiscountInPercent 15 on TempGrossAmount 200 gives 0.15 and a
                        // DiscountAmount of 30.
                        var discount = MultipleDiscount.DiscountInPercent / multiplers;
                        selectedValue.DiscountAmount = (decimal)(TempGrossAmount * discount);
                        selectedValue.Sort = 0;
                        selectedValue.Discount = SelectedDiscount;
                        selectedValue.DiscountInAmount = default;
                        selectedValue.DiscountInPrice = default;
                        selectedValue.AppliedOn = DiscountAppliedOn.GrossAmount;
                        MultipleDiscount.SelectedDiscounts.Add(selectedValue);
                    }
                    else
                    {
                        flag = false;
                        _dialogService.ShowToast("You can't a give discount more than 100%");
                    }
                }
            }
            else if (SelectedDiscount != null && MultipleDiscount.discountType == "amt")
            {
                if (MultipleDiscount.DiscountInAmount > 0)
                {
                    // Capped by TempDiscountAmount; the entered amount is stored as the discount
                    // amount unchanged.
                    if (MultipleDiscount.DiscountInAmount <= TempDiscountAmount)
                    {
                        flag = true;
                        selectedValue.DiscountInAmount = MultipleDiscount.DiscountInAmount;
                        selectedValue.discountType = Enumerations.DiscountType.Amount;
                        selectedValue.DiscountAmount = Convert.ToDecimal(MultipleDiscount.DiscountInAmount);
                        selectedValue.Sort = 0;
                        selectedValue.Discount = SelectedDiscount;
                        selectedValue.DiscountInPercent = default;
                        selectedValue.DiscountInPrice = default;
                        selectedValue.AppliedOn = DiscountAppliedOn.GrossAmount;
                        MultipleDiscount.SelectedDiscounts.Add(selectedValue);
                    }
                    else
                    {
                        flag = false;
                        _dialogService.ShowToast("You can't give a discount more than the product price");
                    }
                }
            }
            else if (SelectedDiscount != null && MultipleDiscount.discountType == "dp")
            {
                if (MultipleDiscount.DiscountInPrice > 0)
                {
                    flag = true;
                    // A price discount replaces every earlier entry instead of adding to them.
                    MultipleDiscount.SelectedDiscounts.Clear();
                    selectedValue = new DiscountModel();
                    selectedValue.DiscountInPrice = MultipleDiscount.DiscountInPrice;
                    // Example: a price of 5 with TempQuantity 3 gives 15; a null quantity gives 0.
                    selectedValue.DiscountAmount = Convert.ToDecimal(MultipleDiscount.DiscountInPrice) * (TempQuantity ?? 0);
                    selectedValue.Sort = 0;
                    selectedValue.discountType = Enumerations.DiscountType.Price;
                    selectedValue.Discount = SelectedDiscount;
                    selectedValue.Id = SelectedDiscount.Id;
                    selectedValue.DiscountInAmount = default;
                    selectedValue.DiscountInPercent = default;
                    selectedValue.AppliedOn = DiscountAppliedOn.GrossAmount;
                    MultipleDiscount.SelectedDiscounts.Add(selectedValue);
                }
            }

            // Total over all entries, recomputed even when nothing was added, so earlier entries
            // still count.
            MultipleDiscount.DiscountAmount = MultipleDiscount.SelectedDiscounts.Sum(x => x.DiscountAmount);
            if (successFlag & flag)
            {
                MessagingCenter.Send<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, MultipleDiscount);
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Expects data to be a seven-item tuple of document type, document id, gross amount,
        /// quantity, price, percent cap and amount cap, in that order; any other type makes the
        /// cast throw. The loading dialog wraps the whole setup, including the discount fetch.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            int multiplers = 100;
            var dataList = (Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>)data;
            using (_dialogService.Loading("Loading"))
            {
                IsEnabled = true;
                ShowDiscountRate = true;
                DiscountIndexNo = "0";
                PageTitle = "Add Multiple Discount";
                MultipleDiscount.DocumentId = dataList.Item2;
                MultipleDiscount.DocumentType = dataList.Item1;
                MultipleDiscount.Price = dataList.Item5;
                TempGrossAmount = dataList.Item3;
                TempDiscountInPercent = dataList.Item6 == null ? multiplers : dataList.Item6;
                TempDiscountAmount = dataList.Item7 == null ? decimal.Zero : dataList.Item7;
                TempQuantity = dataList.Item4;
                var Result = await _discountService.GetAllDiscounts();
                DiscountList = Result?.ModelList;
                // A null result or empty list leaves SelectedDiscount unset; otherwise the first
                // discount with IsDefault set is chosen, or null if none is.
                if (DiscountList != null && DiscountList.Count > 0)
                {
                    SelectedDiscount = DiscountList.Find(x => x.IsDefault == true);
                }
                DiscountType();
            }
        }

        /// <summary>
        /// Chooses the input to show from values already on MultipleDiscount and sets
        /// DiscountIndexNo to the matching picker position: "0" for "%", "1" for "amt", "2" for
        /// "dp". When DiscountAmount is positive, percentage wins over amount and price is the
        /// fallback. Otherwise a positive price wins over a positive amount and percentage is the
        /// fallback.
        /// </summary>
        private void DiscountType()
        {
            if (MultipleDiscount.DiscountAmount > 0)
            {
                if (MultipleDiscount.DiscountInPercent > 0)
                {
                    DiscountIndexNo = "0";
                    MultipleDiscount.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;

                    return;
                }
                else if (MultipleDiscount.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    MultipleDiscount.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;

                    return;
                }
                else
                {
                    DiscountIndexNo = "2";
                    MultipleDiscount.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;

                    return;
                }
            }

            if (MultipleDiscount.DiscountInPrice != default && MultipleDiscount.DiscountInPrice > 0)
            {
                DiscountIndexNo = "2";
                MultipleDiscount.discountType = "dp";
                ShowDiscountRate = false;
                ShowDiscountAmount = false;
                ShowDiscountPrice = true;

                return;
            }

            if (MultipleDiscount.DiscountInAmount != default && MultipleDiscount.DiscountInAmount > 0)
            {
                DiscountIndexNo = "1";
                MultipleDiscount.discountType = "amt";
                ShowDiscountRate = false;
                ShowDiscountAmount = true;
                ShowDiscountPrice = false;

                return;
            }
            // This fallback sets only ShowDiscountRate, leaving the other two visibility flags as
            // they were.
            DiscountIndexNo = "0";
            ShowDiscountRate = true;
            MultipleDiscount.discountType = "%";
        }
    }
}
