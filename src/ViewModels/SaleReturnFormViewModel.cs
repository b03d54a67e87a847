/*
 * Drives a form for creating, editing, copying, revising and changing the status of one sale
 * return, kept in the SaleReturn property, whose setter re-derives which action buttons show.
 * InitializeAsync loads the customer, series, currency and master-group lists, then either sets up
 * a new return or reloads an existing one and selects its customer, which sets currency, discount
 * and exchange-rate state. Detail rows are edited on a separate page that replies through
 * MessagingCenter, after which CalculateTotalAmount rebuilds row discounts, row taxes and header
 * totals. Saves and status changes go through ISaleReturnService, broadcast the result under fixed
 * message names and mostly navigate back. Out-of-stock and credit-limit errors open a confirmation
 * popup whose accept retries save-and-approve with override flags, while attachments and PDFs go
 * through the attachment service and platform services.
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
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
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
    /// Members used here but not declared in this class, such as _settingsService, _dialogService,
    /// _navigationService, IsBusy, IsEnabled, Height, CurrencyCode and the confirmation-popup
    /// properties, come from ViewModelBase.
    /// </summary>
    internal class SaleReturnFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from the platform DependencyService as its global instance when the view model
        /// is created; OnDownload and OnFileDownloaded attach and detach its completion event.
        /// </summary>
        IDownloader downloader = DependencyService.Get<IDownloader>(DependencyFetchTarget.GlobalInstance);
        private readonly ISaleReturnService _saleReturnService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly ICurrencyService _currencyService;
        private readonly ICustomerService _customerService;
        private readonly IProductService _productService;

        /// <summary>
        /// Starts at 1, so the first PercentChange call only resets it to 0 and skips the
        /// recalculation; AmountChange sets it back to 1 whenever it clears the discount percent.
        /// </summary>
        public int flag { get; set; } = 1;

        /// <summary>
        /// Index of the last swiped detail row, or -1 when a swipe arrived without event data;
        /// OnDeleteSaleReturnDetail removes the row at this index.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Four of the services are passed to the base constructor, which has run before this body,
        /// so _settingsService is already usable on the first line.
        /// </summary>
        public SaleReturnFormViewModel(IConnectionService connectionService, INavigationService navigationService, ICustomerService customerService, ICurrencyService currencyService, IDialogService dialogService, ISettingsService settingService, ISaleReturnService saleReturnService, IMasterGroupService masterGroupService, IAttachmentService mediaAttachmentService, IProductService productService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // Assigning here runs the SaleReturn setter and ShowActionButtons before the service
            // fields are set; that works because button selection only reads the return, and with
            // Id 0 it picks the new-return set, which shows only the save button.
            SaleReturn = new SaleReturn { Date = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting };
            // Later code loops over this collection and calls Clear, Add and Remove on it without
            // null checks, so it is made non-null from the start.
            SaleReturn.SaleReturnDetails = SaleReturn.SaleReturnDetails ?? new ObservableCollection<SaleReturnDetail>();
            _customerService = customerService;
            _saleReturnService = saleReturnService;
            _masterGroupService = masterGroupService;
            _currencyService = currencyService;
            _productService = productService;
            _mediaAttachmentService = mediaAttachmentService;
        }

        private SaleReturn saleReturn;
        public SaleReturn SaleReturn
        {
            get { return saleReturn; }
            // Every assignment reruns ShowActionButtons, so loading, copying, save-and-new and
            // save-and-continue all refresh the buttons; the value must not be null because
            // ShowActionButtons reads its Id and Status.
            set
            {
                SetProperty(ref saleReturn, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Picks one of five button sets from Id and Status, tested in order so the first match
        /// wins. A saved return past Pending but before Void gets the after-approval and copy/print
        /// buttons; a Void one gets copy/print only; any other saved return at or above Pending
        /// gets options, save and copy/print; a saved one below Pending also gets the pending
        /// option; an unsaved one (Id 0) gets save only. Example: Id 7 with status Pending fails
        /// the first two tests and lands in the third. ShowReviseButton is false in every set.
        /// </summary>
        private void ShowActionButtons()
        {
            if (SaleReturn.Id > 0 && SaleReturn.Status > SaleReturnStatus.Pending && SaleReturn.Status < SaleReturnStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
                return;
            }
            else if (SaleReturn.Id > 0 && SaleReturn.Status == SaleReturnStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
                return;
            }
            else if (SaleReturn.Id > 0 && SaleReturn.Status >= SaleReturnStatus.Pending)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
                return;
            }
            else if (SaleReturn.Id > 0)
            {
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                return;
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

        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get { return currencyList; }
            set
            {
                SetProperty(ref currencyList, value);
            }
        }

        private Currency selectedCurrency;
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                // Clearing the selection falls back to the home currency id from settings instead
                // of leaving the previous id on the return.
                SaleReturn.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
            }
        }


        private List<string> seriesList;
        public List<string> SeriesList
        {
            get { return seriesList; }
            set
            {
                SetProperty(ref seriesList, value);
            }
        }

        private string selectedSeries;
        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                SetProperty(ref selectedSeries, value);
                // OnSeriesChange sets this to null when the picker text is emptied, which also
                // clears SaleReturn.Series.
                SaleReturn.Series = selectedSeries;
            }
        }

        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set
            {
                SetProperty(ref customerList, value);
            }
        }

        private Customer selectedCustomer;
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // isEdit marks a reselection of the customer already stored on a saved return, as
                // InitializeAsync does when loading one; in that case the stored discount percent
                // and exchange rate are kept instead of being reset.
                bool isEdit = false;
                if (SaleReturn.Id > 0 && selectedCustomer != null && SaleReturn.CustomerId == selectedCustomer.Id)
                {
                    isEdit = true;
                }
                if (selectedCustomer != null)
                {
                    // Switching a return that already has a customer to a different one empties
                    // its detail rows and attachments and zeroes every header amount; this happens
                    // only when Attachments is non-null.
                    if (SaleReturn.CustomerId > 0 && SaleReturn.CustomerId != selectedCustomer.Id && SaleReturn.Attachments != null)
                    {
                        SaleReturn.SaleReturnDetails.Clear();
                        SaleReturn.Attachments.Clear();
                        SaleReturn.GrossAmount = 0;
                        SaleReturn.DiscountAmount = 0;
                        SaleReturn.DiscountPercent = 0;
                        SaleReturn.TaxAmount = 0;
                        SaleReturn.NetAmount = 0;
                        SaleReturn.NetInForgienCurrency = 0;
                    }

                    SaleReturn.CustomerId = selectedCustomer != null ? selectedCustomer.Id : 0;
                    if (!isEdit)
                    {
                        // A new selection takes the customer's default discount; for example,
                        // DiscountInPercent 5 sets DiscountPercent to 5, which
                        // CalculateTotalAmount later turns into 5% of the gross.
                        SaleReturn.DiscountPercent = SelectedCustomer.DiscountInPercent;
                    }
                    // Stores a new Contact holding only the id, currency fields and name copied
                    // from the customer.
                    SaleReturn.Customer = new Contact
                    {
                        Id = selectedCustomer.Id,
                        CurrencyId = SelectedCustomer.CurrencyId,
                        CurrencyCode = selectedCustomer.CurrencyCode,
                        CurrencySymbol = selectedCustomer.CurrencySymbol,
                        Name = selectedCustomer.Name
                    };
                    // Matches the currency by code, not id, so CurrencyList must already be
                    // loaded, as InitializeAsync ensures; a null list or no match falls back to
                    // the home currency id from settings.
                    SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedCustomer?.CurrencyCode);
                    SaleReturn.CurrencyId = (SelectedCurrency != null) ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;
                    // The exchange rate applies only when the currency is set and differs from the
                    // home currency setting; for example, home id 1 with customer currency id 4
                    // shows it, and customer currency id 1 hides it.
                    ShowExchangeRate = (SaleReturn.CurrencyId != 0 && _settingsService.CurrencyIdSetting != SaleReturn.CurrencyId);
                    if (ShowExchangeRate)
                    {
                        // The message uses the rate held before the reset below, rounded to two
                        // places, so a stored 82.456 shows as 82.46; a new selection then sets the
                        // rate to 1 until the user edits it.
                        SaleReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleReturn.Currency?.Code, Math.Round(SaleReturn.ExchangeRate, 2), CurrencyCode);
                        if (!isEdit)
                        {
                            SaleReturn.ExchangeRate = 1;
                        }
                    }
                    else
                    {
                        SaleReturn.ExchangeRate = 1;
                    }
                }
                else
                {
                    // Clearing the customer resets only the rate; CustomerId, detail rows and
                    // discounts stay on the return.
                    SaleReturn.ExchangeRate = 1;
                    selectedCustomer = null;
                }
            }
        }

        private bool showExchangeRate;
        public bool ShowExchangeRate
        {
            get { return showExchangeRate; }
            set { SetProperty(ref showExchangeRate, value); }
        }

        /// <summary>
        /// Holds a color string for the detail-list button, set by callers to a hex color when rows
        /// exist and to "Red" when the list is empty, including after a failed save.
        /// </summary>
        private string saleReturnDetailButtonBorderColor;
        public string SaleReturnDetailButtonBorderColor
        {
            get { return saleReturnDetailButtonBorderColor; }
            set { SetProperty(ref saleReturnDetailButtonBorderColor, value); }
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
                // The id is nullable, and clearing the selection stores null, which OnSave rejects
                // when master groups are enabled and required.
                SaleReturn.MasterGroupId = selectedMasterGroup?.Id;
            }
        }


        /// <summary>
        /// Rebuilds every derived amount in order: each row's discount amounts, then its
        /// non-compound taxes, then compound taxes on the running total, then the header tax,
        /// discount and net. Header totals are zeroed first, so rerunning the method gives the same
        /// result. Callers run it after rows are added, edited, removed or copied and when the
        /// exchange rate changes.
        /// </summary>
        private void CalculateTotalAmount()
        {
            // Divisor that turns DiscountPercent into a share of the gross in the header discount
            // below.
            int discount = 100;
            SaleReturn.GrossAmount = 0;
            SaleReturn.NetAmount = 0;
            SaleReturn.NetInForgienCurrency = 0;
            SaleReturn.TaxAmount = 0;
            // A null header discount becomes 0 so the net formula has a value to subtract; a typed
            // amount is kept when no percent is set.
            SaleReturn.DiscountAmount = SaleReturn.DiscountAmount ?? 0;
            foreach (var saleReturnDetail in SaleReturn.SaleReturnDetails)
            {
                // Rows with an empty discount list get a fresh empty collection, and the loop
                // below does nothing for them.
                if (saleReturnDetail.Discounts.Count == 0)
                {
                    saleReturnDetail.Discounts = new ObservableCollection<SaleReturnDetailDiscount>();
                }
                foreach (var discount1 in saleReturnDetail.Discounts)
                {
                    switch (discount1.discountType)
                    {
                        case DiscountType.Percent:
                            // A percent discount is a share of the row gross; for example, gross
                            // 200 at 10% gives 20.
                            discount1.DiscountAmount = saleReturnDetail.GrossAmount * discount1.DiscountInPercent.Value / 100;
                            break;
                        case DiscountType.Amount:
                            // An amount discount is taken as entered.
                            discount1.DiscountAmount = discount1.DiscountInAmount.Value;
                            break;
                        case DiscountType.Price:
                            // A price discount replaces the unit price, so the discount is the gap
                            // to the gross; for example, gross 200, quantity 10 and price 18 give
                            // 200 − 180 = 20.
                            discount1.DiscountAmount = saleReturnDetail.GrossAmount - (saleReturnDetail.Quantity * (decimal)discount1.DiscountInPrice);
                            break;
                    }
                }
                // Only discounts applied on the gross amount count toward the row discount;
                // discounts with other AppliedOn values still get an amount above but are left out
                // of this sum.
                saleReturnDetail.DiscountAmount = saleReturnDetail.Discounts
                .Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount)
                .Sum(t => t.DiscountAmount);

                if (saleReturnDetail.Taxes != null)
                {
                    // Non-compound taxes are computed first because the compound taxes below use
                    // their total as part of the base.
                    foreach (var tax in saleReturnDetail.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound))
                    {
                        decimal totalTaxableamount = saleReturnDetail.GrossAmount;
                        tax.TaxRate = tax?.Tax?.Rate;
                        switch (tax.AppliedOn)
                        {
                            // The sale-price base is quantity × price, or quantity ×
                            // DiscountInPrice when discountType is "dp" with a positive price, and
                            // the row discount is then deducted; for example, (10 × 20 − 20) × 5 /
                            // 100 = 9.
                            case SaleTaxAppliedOn.SalePrice:
                                totalTaxableamount = (saleReturnDetail.Quantity ?? 0) * (saleReturnDetail.Price ?? 0);
                                if (saleReturnDetail.discountType == "dp" && saleReturnDetail.DiscountInPrice > 0)
                                {
                                    totalTaxableamount = saleReturnDetail.DiscountInPrice > 0 ? Convert.ToDecimal(saleReturnDetail.DiscountInPrice) * (saleReturnDetail.Quantity ?? 0) : 0;
                                }

                                tax.TaxAmount = (totalTaxableamount - saleReturnDetail.DiscountAmount.Value) * tax.TaxRate.Value / 100;
                                break;
                            case SaleTaxAppliedOn.PurchasePrice:
                                // The purchase-price base is quantity × purchase price, with no
                                // discount deducted; for example, 10 × 12 at 5% gives 6.
                                totalTaxableamount = (saleReturnDetail.Quantity ?? 0) * (saleReturnDetail.PurchasePrice ?? 0);
                                tax.TaxAmount = totalTaxableamount * tax.TaxRate.Value / 100;
                                break;
                            case SaleTaxAppliedOn.MaximumRetailPrice:
                                // The MRP base is quantity × MRP; an exclusive rate adds tax on
                                // top, while an inclusive rate extracts the tax already inside, so
                                // 1180 at 18% gives 1180 − 1180 / 1.18 = 180.
                                totalTaxableamount = ((saleReturnDetail.Quantity ?? 0) * saleReturnDetail.MaximumRetailPrice);
                                if (saleReturnDetail.IsMRPExclusiveTax)
                                {
                                    tax.TaxAmount = totalTaxableamount * tax.TaxRate.Value / 100;
                                }
                                else
                                {
                                    tax.TaxAmount = totalTaxableamount - (totalTaxableamount / ((tax.TaxRate.Value / 100) + 1));
                                }
                                break;

                        }
                    }
                    // The compound base is row gross minus row discount plus the non-compound
                    // taxes just computed; for example, 200 − 20 + 9 = 189.
                    decimal? totalAmountWithDiscount = (saleReturnDetail.GrossAmount - saleReturnDetail.DiscountAmount) + saleReturnDetail.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound).Sum(t => t.TaxAmount);
                    decimal? tempTotalAmount = totalAmountWithDiscount;
                    // Compound taxes run in Sort order, each charged on a running total that
                    // includes earlier compound taxes: 189 at 10% gives 18.9 and a running 207.9,
                    // and then 5% gives 10.395.
                    foreach (var tax1 in saleReturnDetail.Taxes.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(x => x.Sort))
                    {
                        tax1.TaxRate = tax1?.Tax?.Rate;
                        tax1.TaxAmount = (tempTotalAmount.Value) * (tax1.TaxRate.Value) / 100;
                        tempTotalAmount += tax1.TaxAmount;
                    }
                    // The row tax sums all its taxes, compound ones included; a row with no tax
                    // list keeps the TaxAmount it already had.
                    saleReturnDetail.TaxAmount = saleReturnDetail.Taxes.Sum(t => t.TaxAmount);
                }
                // The header gross adds up each row's NetAmount, which this method does not
                // compute, so it must already be set on the row.
                SaleReturn.GrossAmount = SaleReturn.GrossAmount + saleReturnDetail.NetAmount;
            }
            SaleReturn.TaxAmount = SaleReturn.SaleReturnDetails.Sum(x => x.TaxAmount);
            // A positive header percent overrides any typed amount, so gross 1000 at 5% gives 50;
            // with no percent, the amount kept above (or 0) stays.
            SaleReturn.DiscountAmount = (SaleReturn.DiscountPercent > 0) ? (((SaleReturn.DiscountPercent / discount)) * SaleReturn.GrossAmount) : SaleReturn.DiscountAmount;
            // Net is gross − discount + manual round-off + tax; for example, 1000 − 50 − 0.5 + 90
            // = 1039.5.
            SaleReturn.NetAmount = SaleReturn.GrossAmount - (SaleReturn.DiscountAmount ?? 0) + SaleReturn.ManualRoundOff + SaleReturn.TaxAmount;
            // With a foreign currency, the computed net is kept as the foreign amount and the home
            // net becomes that times the rate; for example, 1039.5 × 2 = 2079.
            if (ShowExchangeRate)
            {
                SaleReturn.NetInForgienCurrency = SaleReturn.NetAmount;
                SaleReturn.NetAmount = SaleReturn.NetInForgienCurrency * SaleReturn.ExchangeRate;
            }
        }
        /// <summary>
        /// Each command property builds a new Command every time it is read; the handlers keep
        /// their state on the view model, not in the commands.
        /// </summary>
        public ICommand OpenReviseCommand => new Command(OnOpenReviseSaleReturn);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        /// <summary>
        /// Expects a Tuple&lt;object&gt; and passes its item to OnMarkAsVoid, which uses it as the
        /// SfPopupLayout for stock and credit-limit prompts; any other parameter fails the cast.
        /// </summary>
        public ICommand MarkAsVoidCommand => new Command<object>((obj) =>
        {
            var args = (Tuple<object>)obj;
            OnMarkAsVoid(args.Item1);
        });

        public ICommand CopySaleReturnCommand => new Command(OnCopySaleReturn);
        public ICommand PDFCommand => new Command(OnPDFSaleReturn);
        public ICommand SendCommand => new Command(OnSendSaleReturn);

        /// <summary>
        /// Accepts either a bare action name or a tuple of action name and popup; the popup is used
        /// only if the save fails with a stock or credit-limit error.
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

        public ICommand TakeCommand => new Command(OnPictureTake);
        public ICommand TakeAttachment => new Command(OnTakeAttachment);
        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);
        public ICommand PickCommand => new Command(OnPicturePick);
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);
        public ICommand DownloadCommand => new Command<object>(OnDownload);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);

        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // An emptied series picker clears the selection, which also clears SaleReturn.Series
            // through the setter.
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        /// <summary>
        /// Shows an options sheet that follows the same state tests as ShowActionButtons and routes
        /// the picked label to its handler. In revise mode, the sheet offers only Revise, which
        /// saves through the revise call. The labels passed to each DisplayActionSheet call must
        /// match the case strings exactly, and Cancel or any other result runs nothing. obj is
        /// passed to save-and-approve, revise and void so their error prompts can use the popup.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (ShowReviseButton)
            {
                string action1 = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                if (action1 != "Cancel")
                {
                    if (action1 == "Revise")
                    {
                        OnSave("Revise", obj);
                    }
                }
            }
            else
            {
                // A return past Pending but not Void can be revised, voided, copied, downloaded or
                // sent, but not saved.
                if (SaleReturn.Id > 0 && SaleReturn.Status > SaleReturnStatus.Pending && SaleReturn.Status < SaleReturnStatus.Void)
                {
                    string action1 = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Copy", "Download PDF", "Send");
                    switch (action1)
                    {
                        case "Cancel":
                            break;
                        case "Revise":
                            OnOpenReviseSaleReturn();
                            break;
                        case "Void":
                            OnMarkAsVoid(obj);
                            break;
                        case "Copy":
                            OnCopySaleReturn();
                            break;
                        case "Download PDF":
                            OnPDFSaleReturn();
                            break;
                        case "Send":
                            OnSendSaleReturn();
                            break;
                    }
                }
                else if (SaleReturn.Id > 0 && SaleReturn.Status == SaleReturnStatus.Void)
                {
                    // A voided return offers only copy and PDF export.
                    string action1 = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                    switch (action1)
                    {
                        case "Cancel":
                            break;
                        case "Copy":
                            OnCopySaleReturn();
                            break;
                        case "Download PDF":
                            OnPDFSaleReturn();
                            break;
                        case "Send":
                            OnSendSaleReturn();
                            break;
                    }
                }
                else if (SaleReturn.Id > 0 && SaleReturn.Status >= SaleReturnStatus.Pending)
                {
                    // A Pending return offers the four save modes, approval, copy and PDF export.
                    string action1 = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                    switch (action1)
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
                            OnMarkAsApproved();
                            break;
                        case "Copy":
                            OnCopySaleReturn();
                            break;
                        case "Download PDF":
                            OnPDFSaleReturn();
                            break;
                        case "Send":
                            OnSendSaleReturn();
                            break;
                    }
                }
                else if (SaleReturn.Id > 0)
                {
                    // A saved return below Pending also offers the move to Pending.
                    string action1 = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");
                    switch (action1)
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
                            OnMarkAsApproved();
                            break;
                        case "Copy":
                            OnCopySaleReturn();
                            break;
                        case "Download PDF":
                            OnPDFSaleReturn();
                            break;
                        case "Send":
                            OnSendSaleReturn();
                            break;
                    }
                }
                else
                {
                    // An unsaved return can only be saved; copy and export need a saved Id.
                    string action1 = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                    switch (action1)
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
        /// Turns the form into a new unsaved return filled from the current one: Populate copies
        /// data onto a fresh SaleReturn with today's date and the home currency code, using the
        /// product list fetched here. Because the copy has Id 0, the setter switches the buttons to
        /// the new-return set. The loading dialog appears only after a one-second delay.
        /// </summary>
        private async void OnCopySaleReturn()
        {
            var loader = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            loader.Show();
            IsBusy = false;
            PageTitle = "Add Sale Return";
            var copySaleReturn = new SaleReturn { Date = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting };
            var productResult = await _productService.GetProducts();
            List<Product> products = productResult?.ModelList?.ToList();
            SaleReturnExtensions.Populate(copySaleReturn, SaleReturn, products);
            SaleReturn = copySaleReturn;
            // Unlike a revise, a copy is fully editable, including the customer.
            IsEnabled = true;
            IsCustomerEnabled = true;
            SaleReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleReturn.Currency?.Code, decimal.Round(SaleReturn.ExchangeRate, 2), CurrencyCode);
            SaleReturn.SaleReturnDetails = SaleReturn.SaleReturnDetails ?? new ObservableCollection<SaleReturnDetail>();
            foreach (var detail in SaleReturn.SaleReturnDetails)
            {
                // The display text is the quantity rounded to 2 places for fractional-unit
                // products, otherwise to 0, followed by the unit symbol, so 2.456 becomes "2.46"
                // plus the symbol; every row needs its Product set.
                detail.MyQuantity = decimal.Round(detail.Quantity.HasValue ? detail.Quantity.Value : 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                SaleReturnDetailButtonBorderColor = SaleReturn.SaleReturnDetails.Any() ? "#4cc4ff" : "Red";
                // The totals are rebuilt on each pass, and because CalculateTotalAmount zeroes and
                // recomputes everything, the last pass gives the same result as a single call.
                CalculateTotalAmount();
            }
            // The height that elsewhere follows the attachment count is set to 0 for the copy.
            Height = 0;
            ShowActionButtons();
            loader.Hide();
        }

        /// <summary>
        /// Reloads the return from the server and switches to revise mode: fields are editable but
        /// the customer is locked. The three button flags are set after the assignment because the
        /// SaleReturn setter runs ShowActionButtons, which would otherwise overwrite them.
        /// ShowReviseButton true is what sends OnDisplayActionSheetCommand to its revise-only
        /// sheet.
        /// </summary>
        private async void OnOpenReviseSaleReturn()
        {
            var loader = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            loader.Show();
            IsBusy = false;
            IsEnabled = true;
            IsCustomerEnabled = false;
            PageTitle = "Revise Sale Return";
            SaleReturn = (await _saleReturnService.GetSaleReturnById(SaleReturn))?.Model;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            foreach (var detail in SaleReturn.SaleReturnDetails)
            {
                // IsValidForm is set once per row, so the last row decides: it is true when that
                // row's tax list is non-null.
                IsValidForm = (detail.Taxes == null) ? false : true;
                detail.MyQuantity = decimal.Round(detail.Quantity.HasValue ? detail.Quantity.Value : 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                // The row discount is rebuilt from discounts applied on the gross amount, or 0
                // when the row has none, without running a full recalculation.
                detail.DiscountAmount = detail.Discounts.Count > 0 ? detail.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0;
            }
            SaleReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleReturn.Currency?.Code, Math.Round(SaleReturn.ExchangeRate, 2), CurrencyCode);
            loader.Hide();
        }

        private async void OnMarkAsApproved()
        {
            var loader = _dialogService.Loading("Loading");
            loader.Show();
            // Approval goes by Id alone. On 200 or 201, the local copy is marked Approved,
            // broadcast as "MarkAsApprovedSaleReturn" and the page navigates back; otherwise the
            // toast shows the server text or the joined error list, and nothing when both are
            // null.
            var saleReturn = await _saleReturnService.MarkAsApprovedSaleReturn(SaleReturn.Id);
            if (saleReturn.StatusCode == HttpStatusCode.Created || saleReturn.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleReturn.Status = SaleReturnStatus.Approved;
                MessagingCenter.Send(this, "MarkAsApprovedSaleReturn", SaleReturn);
                await _navigationService.NavigateBackAsync();
                loader.Hide();
            }
            else
            {
                loader.Hide();
                IsBusy = false;
                if (saleReturn.ResponseError != null || saleReturn.Errors != null)
                {
                    _dialogService.ShowToast(saleReturn.ResponseError ?? string.Join(",", saleReturn.Errors?.ToList()));
                }
            }
        }

        private async void OnMarkAsPending()
        {
            var loader = _dialogService.Loading("Loading");
            loader.Show();
            // Same flow as approval, but it sets Pending and broadcasts "MarkAsPendingSaleReturn".
            var saleReturn = await _saleReturnService.MarkAsPendingSaleReturn(SaleReturn.Id);
            if (saleReturn.StatusCode == HttpStatusCode.Created || saleReturn.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleReturn.Status = SaleReturnStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingSaleReturn", SaleReturn);
                await _navigationService.NavigateBackAsync();
                loader.Hide();
            }
            else
            {
                loader.Hide();
                IsBusy = false;
                if (saleReturn.ResponseError != null || saleReturn.Errors != null)
                {
                    _dialogService.ShowToast(saleReturn.ResponseError ?? string.Join(",", saleReturn.Errors?.ToList()));
                }
            }
        }

        private async void OnMarkAsVoid(object obj = null)
        {
            var loader = _dialogService.Loading("Loading");
            loader.Show();
            // Void goes by Id; success clears both override flags, marks the local copy Void,
            // broadcasts it and navigates back.
            var saleReturn = await _saleReturnService.MarkAsVoidSaleReturn(SaleReturn.Id);
            if (saleReturn.StatusCode == HttpStatusCode.Created || saleReturn.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                AllowOutOfStock = false;
                AllowCreditLimit = false;
                SaleReturn.Status = SaleReturnStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidSaleReturn", SaleReturn);
                await _navigationService.NavigateBackAsync();
                loader.Hide();
            }
            else
            {
                loader.Hide();
                IsBusy = false;
                // An out-of-stock reply is recognised by a substring in the raw JSON error text,
                // then parsed as OutOfStockErrorModel to fill the popup's item grid.
                if (saleReturn.ResponseError != null && saleReturn.ResponseError.Contains("\"message\":\"Out of stock"))
                {
                    OutOfStockErrorModel outOfStock = JsonConvert.DeserializeObject<OutOfStockErrorModel>(saleReturn.ResponseError);
                    ConfirmationPopupTitle = "Quantity is out of stock";
                    ShowConfirmationPopupGrid = true;
                    ShowConfirmationPopupContent = false;
                    ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                    // Accepting this prompt runs OnConfirmSaveAndApproveAllowStock, which retries
                    // as save-and-approve with the overrides; obj is cast to SfPopupLayout here
                    // without a type check.
                    OutOfStockItems = outOfStock.List.ToList();
                    foreach (var item in OutOfStockItems)
                    {
                        // Removes the leading sentence built from the product name, so "Out of
                        // stock, Pen available quantity is 4" is listed as "4".
                        item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                    }
                    (obj as SfPopupLayout).PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowStock);
                    (obj as SfPopupLayout).PopupView.IsFullScreen = true;
                    (obj as SfPopupLayout).Show(false);
                }
                else if (saleReturn.ResponseError != null && saleReturn.ResponseError.Contains("greater than customer credit limit"))
                {
                    // A credit-limit reply shows the server text followed by a question, and
                    // accepting retries save-and-approve with only the credit-limit override.
                    ConfirmationPopupTitle = "Out Of Credit Limit";
                    ConfirmationPopupContent = saleReturn.ResponseError + " Are you sure to continue?";
                    ShowConfirmationPopupGrid = false;
                    ShowConfirmationPopupContent = true;
                    (obj as SfPopupLayout).PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowCreditLimit);
                    (obj as SfPopupLayout).PopupView.IsFullScreen = true;
                    (obj as SfPopupLayout).Show(false);
                }
                else if (saleReturn.ResponseError != null || saleReturn.Errors != null)
                {
                    // Any other failure shows the server text or the joined error list as a toast.
                    _dialogService.ShowToast(saleReturn.ResponseError ?? string.Join(",", saleReturn.Errors?.ToList()));
                }
            }
        }


        public ICommand SaleReturnDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnSaleReturnDetail);

        private async void OnSaleReturnDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            // Opens the detail form only while the form is editable, either for a new row (null
            // argument) or for a tapped item whose type is Record, which excludes other list item
            // types.
            if (IsEnabled && ((Detail == null || Detail.ItemType.ToString() == "Record")))
            {
                using (var loader = _dialogService.Loading("Loading"))
                {
                    loader.Show();
                    IsBusy = true;
                    var detail = (SaleReturnDetail)Detail?.ItemData;
                    // A non-positive rate is sent as 1, so 0 becomes 1 and 2.5 stays 2.5.
                    var exchangeRate = (SaleReturn.ExchangeRate > 0) ? SaleReturn?.ExchangeRate : 1;
                    // The detail form receives the row (null for a new one), the rate, the
                    // return's currency id and the customer id, or null when no customer with a
                    // positive id is selected.
                    var detailBasedOn = new Tuple<SaleReturnDetail, decimal?, int, int?>(detail, exchangeRate, SaleReturn.CurrencyId, (SelectedCustomer?.Id > 0) ? SelectedCustomer?.Id : null);
                    await _navigationService.NavigateToAsync<SaleReturnDetailFormViewModel>(detailBasedOn);
                    // The reply subscription is registered after navigation returns and removed in
                    // OnMessge, so each opening handles one reply.
                    MessagingCenter.Subscribe<SaleReturnDetailFormViewModel, SaleReturnDetail>(this, MessagingConstants.UpdateSaleReturnDetailList, OnMessge);
                    IsBusy = false;
                    loader.Hide();
                }
            }
        }

        private async void OnMessge(SaleReturnDetailFormViewModel sender, SaleReturnDetail arg)
        {
            // Unsubscribes before doing anything else, so a later message from the same form is
            // not handled twice.
            MessagingCenter.Unsubscribe<SaleReturnDetailFormViewModel, SaleReturnDetail>(this, MessagingConstants.UpdateSaleReturnDetailList);
            await _navigationService.NavigateBackAsync();
            // A row with the same SaleReturnDetialGUID is removed and the returned row added, so
            // an edited row moves to the end of the list.
            var existingsalesreturnDetail = SaleReturn.SaleReturnDetails?.ToList().Find(a => a.SaleReturnDetialGUID == arg.SaleReturnDetialGUID);
            if (existingsalesreturnDetail != null)
            {
                SaleReturn.SaleReturnDetails.Remove(existingsalesreturnDetail);
            }

            arg.MyQuantity = decimal.Round(arg.Quantity.HasValue ? arg.Quantity.Value : 0, arg.Product.FractionalUnit ? 2 : 0) + " " + arg.Product.Symbol;
            SaleReturn.SaleReturnDetails.Add(arg);
            SaleReturnDetailButtonBorderColor = SaleReturn.SaleReturnDetails.Any() ? "#4cc4ff" : "Red";
            // Totals are rebuilt after the list changes so the header reflects the new or edited
            // row.
            CalculateTotalAmount();
        }

        public ICommand CancelCommand => new Command(OnCancelSaleReturn);

        private async void OnCancelSaleReturn()
        {
            // The loading dialog is disposed once the back navigation completes.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        private async void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            // A swipe with no event data stores -1, so a following delete only shows the status
            // toast.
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
        /// Validates, then saves the return for one of five actions: SaveAndNew, SaveAndClose and
        /// SaveAndContinue add or edit by Id, SaveAndApprove adds or updates with approval, and
        /// Revise uses the revise call. Validation covers every detail row, the header, the master
        /// group when it is required, and a non-empty detail list. obj is an optional SfPopupLayout
        /// for stock and credit-limit prompts; without one, those errors become a toast.
        /// </summary>
        private async void OnSave(string action, object obj = null)
        {
            var loader = _dialogService.Loading("Loading");
            loader.Show();
            IsBusy = true;
            bool isAllTabsValidate = false;
            MasterGroupValidateToggle = false;
            // Every row is validated, not only up to the first failure, so each invalid row gets
            // its own red border.
            isAllTabsValidate = ValidateSaleReturnDetail();
            // The full header check runs when the return's currency code is known and differs from
            // the base CurrencyCode; otherwise the overload with the ExchangeRate selector runs.
            var isValidated = CurrencyCode != SaleReturn?.Currency?.Code && SaleReturn?.Currency?.Code != null ? SaleReturn.ValidateProperties() : SaleReturn.ValidateProperties(a => a.ExchangeRate);
            // A missing required master group stops here, and only the validation toggle is turned
            // on beyond the row borders already set above.
            if (MasterGroupEnable && IsMasterGroupRequired && SaleReturn.MasterGroupId == null)
            {
                MasterGroupValidateToggle = true;
                loader.Hide();
                IsBusy = false;
            }
            else
            {
                // An empty detail list fails even when everything else is valid, and the else
                // branch below then marks the detail button red.
                if (isValidated && isAllTabsValidate && SaleReturn.SaleReturnDetails.Any())
                {
                    // A return in the home currency is always sent with rate 1.
                    SaleReturn.ExchangeRate = (ShowExchangeRate) ? SaleReturn.ExchangeRate : 1;
                    ResponseModel<SaleReturn> saleReturnResult = new ResponseModel<SaleReturn>();
                    switch (action)
                    {
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            if (SaleReturn.Id > 0)
                            {
                                saleReturnResult = await _saleReturnService.EditSaleReturn(SaleReturn);
                            }
                            else
                            {
                                saleReturnResult = await _saleReturnService.AddSaleReturn(SaleReturn);
                            }
                            break;
                        case "SaveAndApprove":
                            if (SaleReturn.Id > 0)
                            {
                                saleReturnResult = await _saleReturnService.UpdateAndApproveSaleReturn(SaleReturn);
                            }
                            else
                            {
                                saleReturnResult = await _saleReturnService.AddAndApproveSaleReturn(SaleReturn);
                            }
                            break;
                        case "Revise":
                            saleReturnResult = await _saleReturnService.ReviseSaleReturn(SaleReturn);
                            break;

                    }
                    // Both 201 and 200 count as success.
                    if (saleReturnResult.StatusCode == HttpStatusCode.Created || saleReturnResult.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        // The overrides set by the confirmation popups are cleared after any
                        // successful save, so later saves start without them.
                        AllowOutOfStock = false;
                        AllowCreditLimit = false;
                        switch (action)
                        {
                            case "SaveAndClose":
                                // Add versus Update is chosen from the local Id, which still holds
                                // the value from before the save, so Id 0 sends "AddSaleReturn".
                                MessagingCenter.Send(this, (SaleReturn.Id <= 0) ? "AddSaleReturn" : "UpdateSaleReturn", saleReturnResult?.Model);
                                await _navigationService.NavigateBackAsync();
                                break;
                            case "SaveAndNew":
                                MessagingCenter.Send(this, (SaleReturn.Id > 0) ? "UpdateSaleReturn" : "AddSaleReturn", saleReturnResult?.Model);
                                // The detail collection is cleared and then carried into the new
                                // return, so the list bound to it stays the same instance, now
                                // empty.
                                SaleReturn.SaleReturnDetails.Clear();
                                SaleReturn = new SaleReturn { Date = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting, SaleReturnDetails = SaleReturn.SaleReturnDetails ?? new ObservableCollection<SaleReturnDetail>() };
                                SaleReturn.SaleReturnDetails = SaleReturn.SaleReturnDetails ?? new ObservableCollection<SaleReturnDetail>();
                                // Clearing the customer resets the rate through its setter, and
                                // RefreshData then applies the currency defaults for the new
                                // return.
                                SelectedCustomer = null;
                                SelectedMasterGroup = null;
                                ShowExchangeRate = false;
                                RefreshData();
                                Height = 0;
                                ShowActionButtons();
                                break;
                            case "SaveAndContinue":
                                MessagingCenter.Send(this, (SaleReturn.Id > 0) ? "UpdateSaleReturn" : "AddSaleReturn", saleReturnResult?.Model);
                                PageTitle = "Edit Sale Return";
                                // The server model replaces the local one and brings the assigned
                                // Id, so the next save edits instead of adding.
                                SaleReturn = saleReturnResult.Model;
                                SaleReturn.SaleReturnDetails = SaleReturn.SaleReturnDetails ?? new ObservableCollection<SaleReturnDetail>();
                                foreach (var detail in SaleReturn.SaleReturnDetails)
                                {
                                    detail.MyQuantity = decimal.Round(detail.Quantity.HasValue ? detail.Quantity.Value : 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                                    SaleReturnDetailButtonBorderColor = SaleReturn.SaleReturnDetails.Any() ? "#4cc4ff" : "Red";
                                    CalculateTotalAmount();
                                }
                                SaleReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleReturn.Currency?.Code, Math.Round(SaleReturn.ExchangeRate, 2), CurrencyCode);
                                ShowActionButtons();
                                CalculateTotalAmount();
                                break;
                            case "SaveAndApprove":
                                MessagingCenter.Send(this, (SaleReturn.Id > 0) ? "UpdateSaleReturn" : "AddSaleReturn", saleReturnResult?.Model);
                                // Only the status is copied before leaving, while subscribers
                                // receive the full server model through the message.
                                SaleReturn.Status = saleReturnResult.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                            case "Revise":
                                MessagingCenter.Send(this, "ReviseSaleReturn", saleReturnResult?.Model);
                                await _navigationService.NavigateBackAsync();
                                break;
                        }
                        loader.Hide();
                    }
                    else
                    {
                        loader.Hide();
                        IsBusy = false;
                        // Handled like the stock error in OnMarkAsVoid, except that a missing
                        // popup falls back to a toast with the title.
                        if (saleReturnResult.ResponseError != null && saleReturnResult.ResponseError.Contains("\"message\":\"Out of stock"))
                        {
                            OutOfStockErrorModel outOfStock = JsonConvert.DeserializeObject<OutOfStockErrorModel>(saleReturnResult.ResponseError);
                            ConfirmationPopupTitle = "Quantity is out of stock";
                            ShowConfirmationPopupGrid = true;
                            ShowConfirmationPopupContent = false;
                            ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                            OutOfStockItems = outOfStock.List.ToList();
                            foreach (var item in OutOfStockItems)
                            {
                                item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                            }
                            // The loader is already hidden and IsBusy cleared above, so returning
                            // here leaves the page usable.
                            if (obj is not SfPopupLayout)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            (obj as SfPopupLayout).PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowStock);
                            (obj as SfPopupLayout).PopupView.IsFullScreen = true;
                            (obj as SfPopupLayout).Show(false);
                        }
                        else if (saleReturnResult.ResponseError != null && saleReturnResult.ResponseError.Contains("greater than customer credit limit"))
                        {
                            ConfirmationPopupTitle = "Out Of Credit Limit";
                            ConfirmationPopupContent = saleReturnResult.ResponseError + " Are you sure to continue?";
                            ShowConfirmationPopupGrid = false;
                            ShowConfirmationPopupContent = true;
                            if (obj is not SfPopupLayout)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            (obj as SfPopupLayout).PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowCreditLimit);
                            (obj as SfPopupLayout).PopupView.IsFullScreen = true;
                            (obj as SfPopupLayout).Show(false);
                        }
                        else if (saleReturnResult.ResponseError != null || saleReturnResult.Errors != null)
                        {
                            _dialogService.ShowToast(saleReturnResult.ResponseError ?? string.Join(",", saleReturnResult.Errors?.ToList()));
                        }

                    }
                }
                else
                {
                    // A validation failure only updates the detail-button color, since invalid
                    // rows and header fields carry the markers set by their validators.
                    SaleReturnDetailButtonBorderColor = SaleReturn.SaleReturnDetails.Any() ? "#4cc4ff" : "Red";
                    loader.Hide();
                    IsBusy = false;
                }
            }
        }

        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            // Sets both the stock and credit-limit overrides before retrying save-and-approve with
            // the parameter given to the accept command.
            AllowOutOfStock = true;
            AllowCreditLimit = true;
            OnSave("SaveAndApprove", obj);
        }
        private void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            // Only the credit-limit override is set. A stock error on the retry, which carries
            // no popup, is shown as a toast.
            AllowCreditLimit = true;
            OnSave("SaveAndApprove", obj);
        }

        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);

        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // An emptied customer box clears SelectedCustomer, whose setter resets the exchange
            // rate to 1.
            if (e.Value == "")
            {
                SelectedCustomer = null;
            }
        }

        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);

        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Reloads the suggestions from the server on every text change, filtered by the typed
            // value; a null result leaves CustomerList null.
            CustomerList = (await _customerService.GetAllCustomers(null, e?.Value))?.ModelList.ToObservableCollection();
        }

        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleReturnDetail);
        private void OnDeleteSaleReturnDetail(object obj)
        {
            // Deletes the row at the last swiped index when the form is editable and then rebuilds
            // the totals; with no swipe index or a read-only form, it only shows a toast naming
            // the return's status description.
            if (ItemIndex != -1 && IsEnabled)
            {
                var saleReturnDetail = SaleReturn.SaleReturnDetails[ItemIndex];
                if (saleReturnDetail != null)
                {
                    using (var dialog = _dialogService.Loading("Loading"))
                    {
                        dialog.Show();
                        IsBusy = true;
                        SaleReturn.SaleReturnDetails.Remove(saleReturnDetail);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dialog.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + EnumHelper.GetDescription(SaleReturn.Status) + " transactions");
            }
        }

        private bool ValidateSaleReturnDetail()
        {
            // Clears each row's error marks, then flags every row that fails ValidateProperties
            // with a red border; an empty list returns true, and OnSave rejects it separately.
            bool isvalid = true;
            foreach (var detail in SaleReturn.SaleReturnDetails)
            {

                detail.BorderColor = "Transparent";
                detail.DisplayError = false;
                if (!detail.ValidateProperties())
                {
                    detail.BorderColor = "Red";
                    detail.DisplayError = true;
                    isvalid = false;
                }
            }
            return isvalid;
        }

        /// <summary>
        /// Prepares the page inside a loading dialog: it loads customers, series, currencies and,
        /// when enabled, master groups, then either sets up a new return (data null) or loads the
        /// one passed in. The lookups load first because the SelectedCustomer and SelectedCurrency
        /// setters search CustomerList and CurrencyList.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var loader = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Sale Return";
                ShowEntry = true;
                IsEnabled = true;
                IsCustomerEnabled = true;
                Height = 0;
                CustomerList = (await _customerService.GetAllCustomers(null))?.ModelList.ToObservableCollection();
                var seriesResult = await _saleReturnService.GetSeries();
                SeriesList = seriesResult?.ModelList;
                var currencyResult = await _currencyService.GetAllCurrencyAPI();
                CurrencyList = currencyResult?.ModelList;
                if (MasterGroupEnable)
                {
                    var masterGroupResult = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupResult?.ModelList;
                }
                if (data != null)
                {
                    PageTitle = "Edit Sale Return";
                    // data must be a SaleReturn; the server copy is preferred, and the passed
                    // object is used when the fetch returns no model.
                    var SaleReturnResult = await _saleReturnService.GetSaleReturnById((SaleReturn)data);
                    SaleReturn = SaleReturnResult?.Model ?? (SaleReturn)data;
                    if (SaleReturn.Status >= SaleReturnStatus.Approved)
                    {
                        // From Approved on, the entry area is hidden.
                        ShowEntry = false;
                    }
                    // A customer missing from the loaded list is added as a stub built from the
                    // return's Contact so the selection below finds it; when CustomerList is null,
                    // nothing is added.
                    if (!CustomerList?.Any(a => a.Id == SaleReturn?.CustomerId) ?? false)
                    {
                        CustomerList.Add(new Customer
                        {
                            Id = SaleReturn.CustomerId,
                            CurrencyCode = SaleReturn.Customer.CurrencyCode,
                            CurrencySymbol = SaleReturn.Customer.CurrencySymbol,
                            Name = SaleReturn.Customer.Name
                        });
                    }
                    // Selecting the return's own customer counts as an edit in the setter, so the
                    // stored discount percent and exchange rate are kept while the currency and
                    // ShowExchangeRate are recomputed.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == SaleReturn?.CustomerId);
                    if (MasterGroupEnable)
                    {
                        if (SaleReturn?.MasterGroupId != null)
                        {
                            SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == SaleReturn?.MasterGroupId);
                        }
                    }
                    // Past Pending, the title drops "Edit", and from Approved on, all editing,
                    // including the customer, is turned off.
                    if (SaleReturn.Status > SaleReturnStatus.Pending)
                    {
                        PageTitle = "Sale Return";
                    }
                    if (SaleReturn.Status >= SaleReturnStatus.Approved)
                    {
                        IsEnabled = false;
                        IsCustomerEnabled = false;
                    }
                    if (SaleReturn?.Currency != null)
                    {
                        // The currency is selected again by id only when the loaded return carries
                        // a Currency object.
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleReturn?.CurrencyId);
                    }
                    // ShowExchangeRate was set by the customer setter; when it is on, the loaded
                    // net is taken as the foreign amount and converted, so 500 at rate 3 shows
                    // 1500.
                    if (ShowExchangeRate)
                    {
                        SaleReturn.NetInForgienCurrency = SaleReturn.NetAmount;
                        SaleReturn.NetAmount = SaleReturn.NetInForgienCurrency * SaleReturn.ExchangeRate;
                    }
                    foreach (var detail in SaleReturn.SaleReturnDetails)
                    {
                        IsValidForm = (detail.Taxes == null) ? false : true;
                        detail.MyQuantity = decimal.Round(detail.Quantity.HasValue ? detail.Quantity.Value : 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                        // Each row's discount is rebuilt from discounts applied on the gross
                        // amount, and its quantity text is refreshed for display.
                        detail.DiscountAmount = detail.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount);
                    }
                    // A return kept from the list has no attachment list, which counts as none.
                    Height = SetHieghtRequest(SaleReturn.Attachments?.Count ?? 0);
                }
                else
                {
                    // A new return gets only currency defaults and a non-null detail collection.
                    RefreshData();
                }
            }
        }

        private void RefreshData()
        {
            // A zero CurrencyId takes the home currency from settings; when multi-currency is off,
            // both the selection and CurrencyId are then forced to the base CurrencyId.
            SaleReturn.CurrencyId = SaleReturn.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : SaleReturn.CurrencyId;
            SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleReturn?.CurrencyId);
            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                SaleReturn.CurrencyId = CurrencyId;
            }
            SaleReturn.SaleReturnDetails = SaleReturn.SaleReturnDetails ?? new ObservableCollection<SaleReturnDetail>();
        }

        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                Attachment attachment = obj as Attachment;
                if (attachment != null)
                {
                    dlg.Show();
                    // The server delete runs first, and only a 204 reply removes the local item
                    // and resizes the attachment area; any other reply shows the in-use toast.
                    var result = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (result.StatusCode == HttpStatusCode.NoContent)
                    {
                        SaleReturn.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(SaleReturn.Attachments.Count);
                    }
                    else
                    {
                        _dialogService.ShowToast("Unable to delete, data is in use.");
                    }
                    dlg.Hide();
                }
            }
        }

        private void GetImageStream(Attachment item)
        {
            Uri myUri = new Uri("/api/" + _settingsService.ActiveCompanySetting + "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, myUri);
            client.SendAsync(request);
        }

        private void OnDownload(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                Attachment attachment = obj as Attachment;
                if (attachment != null)
                {
                    var URI = _settingsService.ServerAddressSetting;
                    // Removing the handler before adding it keeps one subscription across repeated
                    // downloads, and OnFileDownloaded also removes itself when it fires.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    // The URL is the server address plus company, branch and attachment id; the
                    // attachment name and JWT token go to the platform downloader.
                    downloader.DownloadFile(URI + String.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id.ToString(), attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        private async void OnPDFSaleReturn()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                // A null stream stops the export, and otherwise a MemoryStream copy is handed to
                // the platform ISave service.
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream memoryStream1 = new MemoryStream();
                stream.CopyStream(memoryStream1);
                // Slashes in the customer name become hyphens so they are not read as path
                // separators; for example, number 12 for "A/B Traders" gives "SaleReturn-12-A-B
                // Traders.pdf".
                DependencyService.Get<ISave>().Save("SaleReturn-" + SaleReturn.Number + "-" + SaleReturn.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", memoryStream1);
                IsBusy = false;
            }
        }

        private async void OnSendSaleReturn()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream memoryStream1 = new MemoryStream();
                stream.CopyStream(memoryStream1);
                // Uses the same file name and stream as the PDF download, but hands them to Send
                // instead of Save.
                DependencyService.Get<ISave>().Send("SaleReturn-" + SaleReturn.Number + "-" + SaleReturn.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", memoryStream1);
                IsBusy = false;
            }
        }

        private async Task<Stream> GetPdfStreamAsync()
        {
            // The relative URI is built from company, branch and return Id, with the template id
            // from settings appended after the templateId= key.
            var myUri = new Uri(string.Format("/api/{0}/{1}/SaleReturns/{2}/Pdf?templateId=", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, SaleReturn.Id) + _settingsService.SaleReturnPdfTemplateId.ToString(), UriKind.Relative);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, myUri);
            // ReadPdfStreamAsync turns the response into a stream, and callers treat null as
            // nothing to save or send.
            return await ReadPdfStreamAsync(client.SendAsync(request));
        }

        /// <summary>
        /// Takes a photo, uploads it as an attachment of this return, and appends the returned
        /// attachments to the local list, resizing the attachment area.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }
                // Photos are limited to 2000 pixels on the longer side, compressed at quality 75,
                // saved to the device album, and taken with the front camera by default.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });

                // A null file means the capture was cancelled.
                if (file == null)
                {
                    return;
                }
                StreamPart imageFile = null;
                Stream Stream = file.GetStream();
                imageFile = new StreamPart(Stream, Path.GetFileName(file.Path));
                if (Stream != null)
                {
                    using (_dialogService.Loading("Loading"))
                    {
                        // 5242880 bytes is 5 × 1024 × 1024, the 5 MB limit the toast names; larger
                        // files are not uploaded.
                        if (Stream.Length <= 5242880)
                        {
                            // An unsaved return uploads with SourceId 0.
                            var attachmentResult = await _mediaAttachmentService.AddAttachment(new Attachment { SourceId = SaleReturn != null ? SaleReturn.Id : 0, Source = "SaleReturn", Files = new List<StreamPart> { imageFile } });
                            if (attachmentResult.StatusCode == HttpStatusCode.Created || attachmentResult.StatusCode == HttpStatusCode.OK)
                            {
                                // Attachments can be null on a loaded return, so the list is
                                // created before items are added.
                                SaleReturn.Attachments = SaleReturn.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var attachment in attachmentResult.ModelList)
                                {
                                    // Each local item takes its display name from the file name in
                                    // the returned path.
                                    var item = new Attachment
                                    {
                                        Id = attachment != null ? attachment.Id : 0,
                                        SourceId = this.SaleReturn?.Id,
                                        Source = "SaleReturn",
                                        Path = attachment.Path,
                                        Name = Path.GetFileName(attachment.Path)
                                    };
                                    SaleReturn.Attachments.Add(item);
                                }
                                Height = SetHieghtRequest(SaleReturn.Attachments.Count);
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
                // Only storage-permission errors are shown; any other exception ends the method
                // without a message.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // Detaches itself so each download reports once, then turns FileSaved into a success
            // or error toast.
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

        private async void OnTakeAttachment(object obj)
        {
            // The sheet offers only two labels; Cancel or any other result matches no case and
            // does nothing.
            string option = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");
            switch (option)
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                case "Upload Documnet":
                    OnPicturePick(obj);
                    break;
            }
        }

        private async void OnAttachmentOptions(object obj)
        {
            // obj is the Attachment the options were opened for, passed on to delete or download.
            string option = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");
            switch (option)
            {
                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
                case "Download":
                    OnDownload(obj);
                    break;
            }
        }

        /// <summary>
        /// Follows the same upload path as OnPictureTake, but for a photo picked from the gallery
        /// at medium size, and the request also carries the file name.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium });

                if (file == null)
                {
                    return;
                }
                StreamPart imageFile = null;
                Stream Stream = file.GetStream();
                imageFile = new StreamPart(Stream, Path.GetFileName(file.Path));
                if (imageFile != null)
                {
                    using (_dialogService.Loading("Loading"))
                    {
                        if (Stream.Length <= 5242880)
                        {
                            var attachmentResult = await _mediaAttachmentService.AddAttachment(new Attachment { SourceId = SaleReturn != null ? SaleReturn.Id : 0, Name = Path.GetFileName(file.Path), Source = "SaleReturn", Files = new List<StreamPart> { imageFile } });
                            if (attachmentResult.StatusCode == HttpStatusCode.Created || attachmentResult.StatusCode == HttpStatusCode.OK)
                            {
                                SaleReturn.Attachments = SaleReturn.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var attachment in attachmentResult.ModelList)
                                {
                                    var item = new Attachment
                                    {
                                        Id = attachment != null ? attachment.Id : 0,
                                        SourceId = this.SaleReturn?.Id,
                                        Source = "SaleReturn",
                                        Path = attachment.Path,
                                        Name = Path.GetFileName(attachment.Path)
                                    };
                                    SaleReturn.Attachments.Add(item);
                                }
                                Height = SetHieghtRequest(SaleReturn.Attachments.Count);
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

        public ICommand PercentChangeCommand => new Command(PercentChange);
        public ICommand RoundOffChangeCommand => new Command(RoundOffChange);
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);
        public ICommand AmountChangeCommand => new Command(AmountChange);

        /// <summary>
        /// This method is called, when discount percent changed.
        /// </summary>
        public void PercentChange()
        {
            // With flag 0, discount = gross / 100 × percent, where a null percent counts as 0, and
            // net is rebuilt with the CalculateTotalAmount formula; for example, gross 1000 at 5%
            // gives 50. With flag 1, the call is skipped once and flag is reset to 0.
            if (flag == 0)
            {
                SaleReturn.DiscountAmount = SaleReturn.GrossAmount / 100 * (SaleReturn.DiscountPercent.HasValue ? SaleReturn.DiscountPercent.Value : 0);
                SaleReturn.NetAmount = SaleReturn.GrossAmount - (SaleReturn.DiscountAmount.HasValue ? SaleReturn.DiscountAmount.Value : 0) + SaleReturn.ManualRoundOff + SaleReturn.TaxAmount;
                if (ShowExchangeRate)
                {
                    SaleReturn.NetInForgienCurrency = SaleReturn.NetAmount;
                    SaleReturn.NetAmount = SaleReturn.NetInForgienCurrency * SaleReturn.ExchangeRate;
                }
            }
            if (flag == 1)
            {
                flag = 0;
            }
        }
        /// <summary>
        /// This method is called, when discount amount changed.
        /// </summary>
        public void AmountChange()
        {
            // Typing an amount drops the percent so CalculateTotalAmount keeps the typed amount,
            // and flag 1 makes the next PercentChange call skip recomputing from the now-null
            // percent.
            if (SaleReturn.DiscountPercent.HasValue)
            {
                flag = 1;
                SaleReturn.DiscountPercent = null;
            }
            decimal? discount = SaleReturn.DiscountAmount.HasValue ? SaleReturn.DiscountAmount : 0;
            // Net uses the typed amount; for example, gross 1000, discount 30, round-off 0 and tax
            // 90 give 1060.
            SaleReturn.NetAmount = SaleReturn.GrossAmount - (discount.HasValue ? discount.Value : 0) + SaleReturn.ManualRoundOff + SaleReturn.TaxAmount;
            if (ShowExchangeRate)
            {
                SaleReturn.NetInForgienCurrency = SaleReturn.NetAmount;
                SaleReturn.NetAmount = SaleReturn.NetInForgienCurrency * SaleReturn.ExchangeRate;
            }
        }
        /// <summary>
        /// This method is called, when round-off changed.
        /// </summary>
        public void RoundOffChange()
        {
            // Only the net is rebuilt here, and the discount stays as it is.
            decimal? discount = SaleReturn.DiscountAmount.HasValue ? SaleReturn.DiscountAmount : 0;
            SaleReturn.NetAmount = SaleReturn.GrossAmount - (discount.HasValue ? discount.Value : 0) + SaleReturn.TaxAmount + SaleReturn.ManualRoundOff;
            if (ShowExchangeRate)
            {
                SaleReturn.NetInForgienCurrency = SaleReturn.NetAmount;
                SaleReturn.NetAmount = SaleReturn.NetInForgienCurrency * SaleReturn.ExchangeRate;
            }
        }
        /// <summary>
        /// This method is called, when exchange rate changed.
        /// </summary>
        public void ExchangeRateChange()
        {
            // A full recalculation, so the new rate applies to a freshly computed foreign net.
            CalculateTotalAmount();
        }
    }
}
