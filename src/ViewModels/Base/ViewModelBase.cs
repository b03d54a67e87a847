/*
 * Serves as the shared base for view models: it holds bindable screen state, exposes company
 * settings read from the settings service, and makes HTTP calls to the server. Most members are
 * bindable flags, captions, colors and heights. Some setters go through the base SetProperty,
 * while others store the field and call OnPropertyChanged directly. Settings-backed properties
 * forward to ISettingsService on every read, so they depend on the services passed to the
 * four-argument constructor. Network work goes through the client property, which builds a
 * token-bearing HttpClient from the stored server address. PDFReport and SendReport post report
 * parameters through GetReportPdfStreamAsync and ReadPdfStreamAsync and hand the bytes to a
 * platform ISave, while GetListData fetches JSON lists for the active company.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Base
{
	/// <summary>
	/// Derived view models inherit change notification from ExtendedBindableObject, and receive
	/// navigation data through whichever InitializeAsync overload they override.
	/// </summary>
	public class ViewModelBase : ExtendedBindableObject, INotifyPropertyChanged
	{
		/// <summary>
		/// All four services are readonly and set only by the main constructor. On an instance
		/// built with the parameterless constructor they stay null, so the settings-backed
		/// properties, client, the report methods and GetListData all dereference null there.
		/// </summary>
		protected readonly IConnectionService _connectionService;
		protected readonly INavigationService _navigationService;
		protected readonly IDialogService _dialogService;
		protected readonly ISettingsService _settingsService;
		string mysymbol;
		/// <summary>
		/// Starts true, while every other flag in this class starts at its default of false, so a
		/// new view model is editable until something clears it.
		/// </summary>
		bool _isEditableMode = true;
		private string _DiscountIndexNo;

		private string _serialNumberButtonColor;
		private string _serialNumberTextColor;
		private string _discButtonTextColor;
		/// <summary>
		/// Stores each service exactly as given, with no null checks.
		/// </summary>
		public ViewModelBase(IConnectionService connectionService,
            INavigationService navigationService,
			IDialogService dialogService,
			ISettingsService settingsService)
		{
			_connectionService = connectionService;
			_navigationService = navigationService;
			_dialogService = dialogService;
			_settingsService = settingsService;
		}
        /// <summary>
        /// Leaves every service null, so only the plain stored properties and SetHieghtRequest work
        /// on an instance made this way.
        /// </summary>
        public ViewModelBase() { }

		public string MySymbol
		{
			get { return mysymbol; }
			set
			{
				// Goes through the base SetProperty, whose comparison and notification behavior is
				// defined in ExtendedBindableObject rather than here.
				SetProperty(ref mysymbol, value);
			}
		}
		
		public string DiscountIndexNo
		{
			get { return _DiscountIndexNo; }
			// Calls OnPropertyChanged on every assignment, even when the value is unchanged. The
			// same holds for every setter below that calls it directly instead of going through
			// SetProperty.
			set { _DiscountIndexNo = value; OnPropertyChanged(nameof(DiscountIndexNo)); }

		}

		/// <summary>
		/// Colors are held as plain strings and passed to bindings unchanged; nothing here checks
		/// their format.
		/// </summary>
		public string SerialNumberButtonColor
		{
			get { return _serialNumberButtonColor; }
			set { _serialNumberButtonColor = value; OnPropertyChanged(nameof(SerialNumberButtonColor)); }
		}
		public string SerialNumberTextColor
		{
			get { return _serialNumberTextColor; }
			set { _serialNumberTextColor = value; OnPropertyChanged(nameof(SerialNumberTextColor)); }
		}
		public string DiscButtonTextColor
		{
			get { return _discButtonTextColor; }
			set { _discButtonTextColor = value; OnPropertyChanged(nameof(DiscButtonTextColor)); }
		}
		
		bool tokenIsValid;
		public bool TokenIsValid
		{
			get { return tokenIsValid; }
			set
			{
				SetProperty(ref tokenIsValid, value);
			}
		}

		bool _isBusy;
		/// <summary>
		/// PDFReport and SendReport set this to true while a report downloads. They set it back to
		/// false on both the success path and the null-stream path.
		/// </summary>
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		bool noRecordExist;
		/// <summary>
		/// Kept apart from RecordExist, and nothing here keeps the two opposite, so code that
		/// changes one must set the other itself.
		/// </summary>
		public bool NoRecordExist
		{
			get { return noRecordExist; }
			set
			{
				SetProperty(ref noRecordExist, value);
			}
		}
		bool recordExist;
		public bool RecordExist
		{
			get { return recordExist; }
			set
			{
				SetProperty(ref recordExist, value);
			}
		}

		string costColumnWithCurrencyCode;
		public string CostColumnWithCurrencyCode
		{
			get { return costColumnWithCurrencyCode; }
			set
			{
				SetProperty(ref costColumnWithCurrencyCode, value);
			}
		}

		string valueColumnWithCurrencyCode;
		public string ValueColumnWithCurrencyCode
		{
			get { return valueColumnWithCurrencyCode; }
			set
			{
				SetProperty(ref valueColumnWithCurrencyCode, value);
			}
		}
		bool showWarehouse;
		public bool ShowWarehouse
		{
			get { return showWarehouse; }
			set
			{
				SetProperty(ref showWarehouse, value);
			}
		}
		bool showBranchName;
		public bool ShowBranchName
		{
			get { return showBranchName; }
			set { SetProperty(ref showBranchName, value); }
		}
		bool showBranches;
		public bool ShowBranches
		{
			get { return showBranches; }
			set { SetProperty(ref showBranches, value); }
		}

		bool isEnabled;
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				SetProperty(ref isEnabled, value);
			}
		}

		/// <summary>
		/// The ten flags IsColumn0Hidden through IsColumn9Hidden are independent. Each is stored
		/// and announced on every set, and none of them reads or changes another.
		/// </summary>
		bool isColumn0Hidden;
		public bool IsColumn0Hidden
		{
			get { return isColumn0Hidden; }
			set
			{
				isColumn0Hidden = value;
				OnPropertyChanged(nameof(IsColumn0Hidden));
			}
		}
		bool isColumn1Hidden;
		public bool IsColumn1Hidden
		{
			get { return isColumn1Hidden; }
			set
			{
				isColumn1Hidden = value;
				OnPropertyChanged(nameof(IsColumn1Hidden));
			}
		}
		bool isColumn2Hidden;
		public bool IsColumn2Hidden
		{
			get { return isColumn2Hidden; }
			set
			{
				isColumn2Hidden = value;
				OnPropertyChanged(nameof(IsColumn2Hidden));
			}
		}
		bool isColumn3Hidden;
		public bool IsColumn3Hidden
		{
			get { return isColumn3Hidden; }
			set
			{
				isColumn3Hidden = value;
				OnPropertyChanged(nameof(IsColumn3Hidden));
			}
		}
		bool isColumn4Hidden;
		public bool IsColumn4Hidden
		{
			get { return isColumn4Hidden; }
			set
			{
				isColumn4Hidden = value;
				OnPropertyChanged(nameof(IsColumn4Hidden));
			}
		}
		bool isColumn5Hidden;
		public bool IsColumn5Hidden
		{
			get { return isColumn5Hidden; }
			set
			{
				isColumn5Hidden = value;
				OnPropertyChanged(nameof(IsColumn5Hidden));
			}
		}
		bool isColumn6Hidden;
		public bool IsColumn6Hidden
		{
			get { return isColumn6Hidden; }
			set
			{
				isColumn6Hidden = value;
				OnPropertyChanged(nameof(IsColumn6Hidden));
			}
		}
		bool isColumn7Hidden;
		public bool IsColumn7Hidden
		{
			get { return isColumn7Hidden; }
			set
			{
				isColumn7Hidden = value;
				OnPropertyChanged(nameof(IsColumn7Hidden));
			}
		}
		bool isColumn8Hidden;
		public bool IsColumn8Hidden
		{
			get { return isColumn8Hidden; }
			set
			{
				isColumn8Hidden = value;
				OnPropertyChanged(nameof(IsColumn8Hidden));
			}
		}
		bool isColumn9Hidden;
		public bool IsColumn9Hidden
		{
			get { return isColumn9Hidden; }
			set
			{
				isColumn9Hidden = value;
				OnPropertyChanged(nameof(IsColumn9Hidden));
			}
		}

		bool isCustomerEnabled;
		public bool IsCustomerEnabled
		{
			get { return isCustomerEnabled; }
			set
			{
				SetProperty(ref isCustomerEnabled, value);
			}
		}

		bool isVendorEnabled;
		public bool IsVendorEnabled
		{
			get { return isVendorEnabled; }
			set
			{
				SetProperty(ref isVendorEnabled, value);
			}
		}
		bool isDetailEnabled;
		public bool IsDetailEnabled
		{
			get { return isDetailEnabled; }
			set
			{
				SetProperty(ref isDetailEnabled, value);
			}
		}
		bool isDiscountButtonEnable;
		public bool IsDiscountButtonEnable
		{
			get { return isDiscountButtonEnable; }
			set
			{
				SetProperty(ref isDiscountButtonEnable, value);
			}
		}

		bool isDiscountListVisible;
		public bool IsDiscountListVisible
		{
			get { return isDiscountListVisible; }
			set
			{
				SetProperty(ref isDiscountListVisible, value);
			}
		}
		bool isDiscountBoxVisible;
		public bool IsDiscountBoxVisible
		{
			get { return isDiscountBoxVisible; }
			set
			{
				SetProperty(ref isDiscountBoxVisible, value);
			}
		}

		/// <summary>
		/// Section heights for the views. Each is a plain int set through SetProperty with no range
		/// check, so zero or negative values pass through unchanged.
		/// </summary>
		int branchHeight;
		public int BranchHeight
		{
			get { return branchHeight; }
			set
			{
				SetProperty(ref branchHeight, value);
			}
		}
		int masterGroupHeight;
		public int MasterGroupHeight
		{
			get { return masterGroupHeight; }
			set
			{
				SetProperty(ref masterGroupHeight, value);
			}
		}
		int salesGeographyHeight;
		public int SalesGeographyHeight
		{
			get { return salesGeographyHeight; }
			set
			{
				SetProperty(ref salesGeographyHeight, value);
			}
		}
		int orderBookerHeight;
		public int OrderBookerHeight
		{
			get { return orderBookerHeight; }
			set
			{
				SetProperty(ref orderBookerHeight, value);
			}
		}
		int salesmanHeight;
		public int SalesmanHeight
		{
			get { return salesmanHeight; }
			set
			{
				SetProperty(ref salesmanHeight, value);
			}
		}
		int deliveryPersonHeight;
		public int DeliveryPersonHeight
		{
			get { return deliveryPersonHeight; }
			set
			{
				SetProperty(ref deliveryPersonHeight, value);
			}
		}
		int batchHeight;
		public int BatchHeight
		{
			get { return batchHeight; }
			set
			{
				SetProperty(ref batchHeight, value);
			}
		}
		int detailGroupAHeight;
		public int DetailGroupAHeight
		{
			get { return detailGroupAHeight; }
			set
			{
				SetProperty(ref detailGroupAHeight, value);
			}
		}
		int detailGroupBHeight;
		public int DetailGroupBHeight
		{
			get { return detailGroupBHeight; }
			set
			{
				SetProperty(ref detailGroupBHeight, value);
			}
		}
		int serialNumberHeight;
		public int SerialNumberHeight
		{
			get { return serialNumberHeight; }
			set
			{
				SetProperty(ref serialNumberHeight, value);
			}
		}



		bool _isValidForm;
		public bool IsValidForm
		{
			get { return _isValidForm; }
			set
			{
				_isValidForm = value;
				OnPropertyChanged(nameof(IsValidForm));
			}
		}
		bool _showEntry;
		public bool ShowEntry
		{
			get { return _showEntry; }
			set
			{
				_showEntry = value;
				OnPropertyChanged(nameof(ShowEntry));
			}
		}
		bool _hasBatch;
		public bool HasBatch
		{
			get { return _hasBatch; }
			set
			{
				_hasBatch = value;
				OnPropertyChanged(nameof(HasBatch));
			}
		}
		bool _hasSerial;
		public bool HasSerial
		{
			get { return _hasSerial; }
			set
			{
				_hasSerial = value;
				OnPropertyChanged(nameof(HasSerial));
			}
		}
		bool _showDiscountRate;
		public bool ShowDiscountRate
		{
			get { return _showDiscountRate; }
			set
			{
				_showDiscountRate = value;
				OnPropertyChanged(nameof(ShowDiscountRate));
			}
		}
		bool _showDiscountAmount;
		public bool ShowDiscountAmount
		{
			get { return _showDiscountAmount; }
			set
			{
				_showDiscountAmount = value;
				OnPropertyChanged(nameof(ShowDiscountAmount));
			}
		}
		bool _showDiscountPrice;
		public bool ShowDiscountPrice
		{
			get { return _showDiscountPrice; }
			set
			{
				_showDiscountPrice = value;
				OnPropertyChanged(nameof(ShowDiscountPrice));
			}
		}
		bool showLabels;
		public bool ShowLabels
		{
			get { return showLabels; }
			set
			{
				showLabels = value;
				OnPropertyChanged(nameof(ShowLabels));
			}
		}


		bool showRetailPriceLabel;
		public bool ShowRetailPriceLabel
		{
			get { return showRetailPriceLabel; }
			set
			{
				showRetailPriceLabel = value;
				OnPropertyChanged(nameof(ShowRetailPriceLabel));
			}
		}


		bool _isExpanded;
		/// <summary>
		/// Bindings must use the lower-case name isExpanded, because nameof passes exactly that
		/// name to OnPropertyChanged.
		/// </summary>
		public bool isExpanded
		{
			get { return _isExpanded; }
			set
			{
				_isExpanded = value;
				OnPropertyChanged(nameof(isExpanded));
			}
		}

		string _pageTitle;
		public string PageTitle
		{
			get { return _pageTitle; }
			set
			{
				_pageTitle = value;
				OnPropertyChanged(nameof(PageTitle));
			}
		}

		List<OutOfStockItem> _outOfStockItems;
		/// <summary>
		/// Assigning a new list raises a notification. Adding to or removing from the current list
		/// does not, because List&lt;T&gt; raises no collection events.
		/// </summary>
		public List<OutOfStockItem> OutOfStockItems
		{
			get { return _outOfStockItems; }
			set
			{
				_outOfStockItems = value;
				OnPropertyChanged(nameof(OutOfStockItems));
			}
		}

		string _confirmationPopupTitle;
		public string ConfirmationPopupTitle
		{
			get { return _confirmationPopupTitle; }
			set
			{
				_confirmationPopupTitle = value;
				OnPropertyChanged(nameof(ConfirmationPopupTitle));
			}
		}

		string _confirmationPopupContent;
		public string ConfirmationPopupContent
		{
			get { return _confirmationPopupContent; }
			set
			{
				_confirmationPopupContent = value;
				OnPropertyChanged(nameof(ConfirmationPopupContent));
			}
		}

		bool _showConfirmationPopupContent;
		public bool ShowConfirmationPopupContent
		{
			get { return _showConfirmationPopupContent; }
			set
			{
				_showConfirmationPopupContent = value;
				OnPropertyChanged(nameof(ShowConfirmationPopupContent));
			}
		}
		bool _showConfirmationPopupGrid;
		public bool ShowConfirmationPopupGrid
		{
			get { return _showConfirmationPopupGrid; }
			set
			{
				_showConfirmationPopupGrid = value;
				OnPropertyChanged(nameof(ShowConfirmationPopupGrid));
			}
		}
		bool _showSaveButton;
		public bool ShowSaveButton
		{
			get { return _showSaveButton; }
			set
			{
				_showSaveButton = value;
				OnPropertyChanged(nameof(ShowSaveButton));
			}
		}
		bool _showPendingOptionButton;
		public bool ShowPendingOptionButton
		{
			get { return _showPendingOptionButton; }
			set
			{
				_showPendingOptionButton = value;
				OnPropertyChanged(nameof(ShowPendingOptionButton));
			}
		}

		bool _showOptionButton;
		public bool ShowOptionButton
		{
			get { return _showOptionButton; }
			set
			{
				_showOptionButton = value;
				OnPropertyChanged(nameof(ShowOptionButton));
			}
		}
		bool _showPaymentReminderButton;
		public bool ShowPaymentReminderButton
		{
			get { return _showPaymentReminderButton; }
			set
			{
				_showPaymentReminderButton = value;
				OnPropertyChanged(nameof(ShowPaymentReminderButton));
			}
		}
		bool _showCreateInvoiceButton;
		public bool ShowCreateInvoiceButton
		{
			get { return _showCreateInvoiceButton; }
			set
			{
				_showCreateInvoiceButton = value;
				OnPropertyChanged(nameof(ShowCreateInvoiceButton));
			}

		}

		bool _showCreateDeliveryButton;
		public bool ShowCreateDeliveryButton
		{
			get { return _showCreateDeliveryButton; }
			set
			{
				_showCreateDeliveryButton = value;
				OnPropertyChanged(nameof(ShowCreateDeliveryButton));
			}
		}

		bool _showCreateOrderButton;
		public bool ShowCreateOrderButton
		{
			get { return _showCreateOrderButton; }
			set
			{
				_showCreateOrderButton = value;
				OnPropertyChanged(nameof(ShowCreateOrderButton));
			}
		}

		bool _showCompletedButton;
		public bool ShowCompletedButton
		{
			get { return _showCompletedButton; }
			set
			{
				_showCompletedButton = value;
				OnPropertyChanged(nameof(ShowCompletedButton));
			}
		}

		bool _showAcceptedButton;
		public bool ShowAcceptedButton
		{
			get { return _showAcceptedButton; }
			set
			{
				_showAcceptedButton = value;
				OnPropertyChanged(nameof(ShowAcceptedButton));
			}
		}

		bool _showDeclinedButton;
		public bool ShowDeclinedButton
		{
			get { return _showDeclinedButton; }
			set
			{
				_showDeclinedButton = value;
				OnPropertyChanged(nameof(ShowDeclinedButton));
			}
		}
		bool _showAfterApprovedReviseButton;
		public bool ShowAfterApprovedReviseButton
		{
			get { return _showAfterApprovedReviseButton; }
			set
			{
				_showAfterApprovedReviseButton = value;
				OnPropertyChanged(nameof(ShowAfterApprovedReviseButton));
			}
		}
		bool _showAfterApprovedButton;
		public bool ShowAfterApprovedButton
		{
			get { return _showAfterApprovedButton; }
			set
			{
				_showAfterApprovedButton = value;
				OnPropertyChanged(nameof(ShowAfterApprovedButton));
			}
		}

		bool _showReviseButtonApproved;
		public bool ShowReviseButtonApproved
		{
			get { return _showReviseButtonApproved; }
			set
			{
				_showReviseButtonApproved = value;
				OnPropertyChanged(nameof(ShowReviseButtonApproved));
			}
		}
		bool _showCancelButton;
		public bool ShowCancelButton
		{
			get { return _showCancelButton; }
			set
			{
				_showCancelButton = value;
				OnPropertyChanged(nameof(ShowCancelButton));
			}
		}
		bool _showPrintButton;
		public bool ShowPrintButton
		{
			get { return _showPrintButton; }
			set
			{
				_showPrintButton = value;
				OnPropertyChanged(nameof(ShowPrintButton));
			}
		}
		bool _showCopyPrintButton;
		public bool ShowCopyPrintButton
		{
			get { return _showCopyPrintButton; }
			set
			{
				_showCopyPrintButton = value;
				OnPropertyChanged(nameof(ShowCopyPrintButton));
			}
		}
		bool _showReviseButton;
		public bool ShowReviseButton
		{
			get { return _showReviseButton; }
			set
			{
				_showReviseButton = value;
				OnPropertyChanged(nameof(ShowReviseButton));
			}
		}
		bool _showOpenReviseButton;

		public bool ShowOpenReviseButton
		{
			get { return _showOpenReviseButton; }
			set
			{
				_showOpenReviseButton = value;
				OnPropertyChanged(nameof(ShowOpenReviseButton));
			}
		}
		bool _allowOutOfStock;
		public bool AllowOutOfStock
		{
			get { return _allowOutOfStock; }
			set
			{
				_allowOutOfStock = value;
				OnPropertyChanged("_allowOutOfStock");
			}
		}

		bool _allowNegativeBalance;
		public bool AllowNegativeBalance
		{
			get { return _allowNegativeBalance; }
			set
			{
				_allowNegativeBalance = value;
				OnPropertyChanged("_allowNegativeBalance");
			}
		}

		bool _allowCreditLimit;
		public bool AllowCreditLimit
		{
			get { return _allowCreditLimit; }
			set
			{
				_allowCreditLimit = value;
				OnPropertyChanged("_allowCreditLimit");
			}
		}

		/// <summary>
		/// The default does nothing and returns an already completed task. Derived view models
		/// override whichever overload their navigation passes data through. The Task&lt;bool&gt;
		/// from FromResult(false) is returned as a plain Task, so callers never see the false.
		/// </summary>
		public virtual Task InitializeAsync(object data, int ind)
		{
			return Task.FromResult(false);
		}
		public virtual Task InitializeAsync(object data, int ind, int value2)
		{
			return Task.FromResult(false);
		}
        public virtual Task InitializeAsync(object data)
		{
			return Task.FromResult(false);
		}

		/// <summary>
		/// This and the other read-only settings properties below have no setter and read
		/// ISettingsService on every get. Nothing in this class raises PropertyChanged for them, so
		/// a binding sees a changed setting only after a notification raised elsewhere or a refresh
		/// of the binding.
		/// </summary>
		public bool MultiCurrencyEnable
        {
			get
            {
				return _settingsService.MutipleCurrencyEnableSetting;
            }
        }

		string _companyName;
		public string CompanyName
		{
			get { return _companyName; }
			set
			{
				_companyName = value;
				OnPropertyChanged("CompanyName");
			}
		}

		string _branchName;

		public string BranchName
		{
			get { return _branchName; }
			set
			{
				_branchName = value;
				OnPropertyChanged("BranchName");
			}
		}

		ImageSource _logo;
		public ImageSource CompanyLogo
		{
			get { return _logo; }
			set
			{
				_logo = value;
				OnPropertyChanged("CompanyLogo");
			}
		}


		int _decimalPlaces;
		public int DecimalPlaces
		{
			get { return _decimalPlaces; }
			set
			{
				_decimalPlaces = value;
				OnPropertyChanged("DecimalPlaces");
			}
		}

		/// <summary>
		/// Returns the same stored token that client checks before adding the Authorization header.
		/// </summary>
		public string JWTToken
		{
			get { return _settingsService.JWTTokenSetting; }
		}

		public string ActiveCompany
		{
			get { return _settingsService.ActiveCompanySetting; }
		}

		public bool CurrencySymbolEnable
        {
			get
            {
				return _settingsService.CurrencySymbolEnableSetting;
            }
        }
		
		public string CurrencySymbol
		{
			get { return _settingsService.CurrencySymbolSetting;
            }
		}

		public string CurrencyCode
        {
			get
            {
				return _settingsService.CurrencyCodeSetting;
            }
        }

		public int  CurrencyId
        {
			get
            {
				return _settingsService.CurrencyIdSetting;
            }
        }

		public string DetailGroupACaption
		{
			get { return _settingsService.DetailGroupACaptionSetting; }
		}

		public string MasterGroupCaption
		{
			get { return _settingsService.MasterGroupCaptionSetting; }
		}

		public string DetailGroupBCaption
		{
			get { return _settingsService.DetailGroupBCaptionSetting; }
		}

		public string TextField1Caption
		{
			get { return _settingsService.TextField1CaptionSetting; }
		}

		public string TextField2Caption
		{
			get { return _settingsService.TextField2CaptionSetting; }
		}
		
		public bool DetailGroupBEnable
		{
			get { return _settingsService.DetailGroupBEnableSetting; }
		}

		/// <summary>
		/// This is the negation of the setting behind DetailGroupBEnable, so at any one read the
		/// two disagree. Views can bind visibility to either one without a converter; the other
		/// ...IsHide properties pair up with their ...Enable partners in the same way.
		/// </summary>
		public bool DetailGroupBIsHide
		{
			get { return !_settingsService.DetailGroupBEnableSetting; }
		}

		public bool DetailGroupAEnable
		{
			get { return _settingsService.DetailGroupAEnableSetting; }
		}

		public bool DetailGroupAIsHide
		{
			get { return !_settingsService.DetailGroupAEnableSetting; }
		}

		public bool MasterGroupEnable
		{
			get { return _settingsService.MasterGroupEnableSetting; }
		}
		public bool EnableBranch
		{
			get { return _settingsService.BranchEnableSetting; }
		}
		public bool MultipleDiscountEnable
		{
			get { return _settingsService.MultipleDiscountEnableSetting; }
		}

		public int BranchId
		{
			get { return _settingsService.BranchIdSetting; }
		}

		public bool SalesGeographyEnable
		{
			get { return _settingsService.SalesGeographyEnableSetting; }
		}
		public bool SalesGrographyIsHide
		{
			get { return !_settingsService.SalesGeographyEnableSetting; }
		}

		public bool MasterGroupIsHide
		{
			get { return !_settingsService.MasterGroupEnableSetting; }
		}

		public bool BranchIsHide
		{
			get { return !_settingsService.BranchEnableSetting; }
		}



		/// <summary>
		/// Each ...OnOrder pair below reads a single setting twice, once as it is and once negated.
		/// </summary>
		public bool SalesmansOnOrderEnable
		{
			get { return _settingsService.SalesmansOnOrderEnableSetting; }
		}

		public bool SalesmansOnOrderIsHide
		{
			get { return !_settingsService.SalesmansOnOrderEnableSetting; }
		}

		public bool OrderBookersOnOrderEnable
		{
			get { return _settingsService.OrderBookersOnOrderEnableSetting; }
		}

		public bool OrderBookersOnOrderIsHide
		{
			get { return !_settingsService.OrderBookersOnOrderEnableSetting; }
		}


		public bool DeliveryPersonsOnOrderEnable
		{
			get { return _settingsService.DeliveryPersonsOnOrderEnableSetting; }
		}

		public bool DeliveryPersonsOnOrderIsHide
		{
			get { return !_settingsService.DeliveryPersonsOnOrderEnableSetting; }
		}


		bool _showActionSheet;
		public bool ShowActionSheet
		{
			get { return _showActionSheet; }
			set
			{
				_showActionSheet = value;
				OnPropertyChanged(nameof(ShowActionSheet));
			}
		}
		/// <summary>
		/// SetHieghtRequest turns this on when the attachments would need more than its 120 cap,
		/// and clears it at the start of every call.
		/// </summary>
		bool _showAttachmentScroll;
		public bool ShowAttachmentScroll
		{
			get { return _showAttachmentScroll; }
			set
			{
				_showAttachmentScroll = value;
				OnPropertyChanged(nameof(ShowAttachmentScroll));
			}
		}

		/// <summary>
		/// Holds the attachment area height computed by SetHieghtRequest.
		/// </summary>
		int height;
		public int Height
		{
			get { return height; }
			set
			{
				SetProperty(ref height, value);
			}
		}
		/// <summary>
		/// Sizes the attachment area at 40 per attachment with a cap of 120, and returns the value
		/// left in Height. Two attachments give 80 with no scroll. Three give exactly 120, still
		/// with no scroll. Four give 160, so Height becomes 120 and ShowAttachmentScroll turns on.
		/// A count of zero or below gives 0.
		/// </summary>
		public int SetHieghtRequest(int AttachmentCount)
		{

			int res = 0;
			// Cleared first so that an earlier call that needed scrolling does not leave the
			// scroll on after the count drops.
			ShowAttachmentScroll = false;
			if (AttachmentCount > 0)
			{

				res = AttachmentCount * 40;
				if (res <= 120)
				{
					Height = res;
				}
				else if(res>120)
				{
					Height = 120;
					ShowAttachmentScroll = true;

				}
			}
			else
			{
				Height = 0;
			}
			// The returned value is the Height just stored, so callers can read either one.
			return Height;
		}

		public string SaleQuotationsTerms
		{
			get { return _settingsService.SaleQuotationsTerms; }
		}
		public string SaleInvoiceComments
		{
			get { return _settingsService.SaleInvoiceComments; }
		}
		public bool IsMasterGroupRequired
        {
			get
            {
				return _settingsService.IsMasterGroupRequired;
            }
        }

		string _taxesPopupTitle;
		public string TaxesPopupTitle
		{
			get { return _taxesPopupTitle; }
			set
			{
				_taxesPopupTitle = value;
				OnPropertyChanged(nameof(TaxesPopupTitle));
			}
		}

		bool _showAddTaxes;
		public bool ShowAddTaxes
		{
			get { return _showAddTaxes; }
			set
			{
				_showAddTaxes = value;
				OnPropertyChanged(nameof(ShowAddTaxes));
			}
		}
		bool _taxLabelToggle;
		public bool TaxLabelToggle
		{
			get { return _taxLabelToggle; }
			set
			{
				_taxLabelToggle = value;
				OnPropertyChanged("TaxLabelToggle");
			}
		}

		bool _taxAppliedLabelToggle;
		public bool TaxAppliedLabelToggle
		{
			get { return _taxAppliedLabelToggle; }
			set
			{
				_taxAppliedLabelToggle = value;
				OnPropertyChanged("TaxAppliedLabelToggle");
			}
		}
		public bool IsEditableMode
		{
			get { return _isEditableMode; }
			set
			{
				_isEditableMode = value;
				OnPropertyChanged(nameof(IsEditableMode));
			}
		}
		bool _masterGroupValidateToggle;
		public bool MasterGroupValidateToggle
		{
			get { return _masterGroupValidateToggle; }
			set
			{
				_masterGroupValidateToggle = value;
				OnPropertyChanged("MasterGroupValidateToggle");
			}
		}


		/// <summary>
		/// Built fresh on every read from the master group caption. A caption of Region gives
		/// "Region is required.", and a null caption gives " is required." because string
		/// concatenation treats null as empty.
		/// </summary>
		public string MasterGroupValidateLabel
		{
			get { return _settingsService.MasterGroupCaptionSetting + " is required."; }

		}


		string _taxTitle;
		public string TaxTitle
		{
			get { return _taxTitle; }
			set
			{
				_taxTitle = value;
				OnPropertyChanged("TaxTitle");
			}
		}
		string _taxButtonColor;
		public string TaxButtonColor
		{
			get { return _taxButtonColor; }
			set
			{
				_taxButtonColor = value;
				OnPropertyChanged("TaxButtonColor");
			}
		}

		string _purchaseTaxTitle;
		public string PurchaseTaxTitle
		{
			get { return _purchaseTaxTitle; }
			set
			{
				_purchaseTaxTitle = value;
				OnPropertyChanged("PurchaseTaxTitle");
			}
		}
		string _purchaseTaxButtonColor;
		public string PurchaseTaxButtonColor
		{
			get { return _purchaseTaxButtonColor; }
			set
			{
				_purchaseTaxButtonColor = value;
				OnPropertyChanged("PurchaseTaxButtonColor");
			}
		}


		string _saleTaxTitle;
		public string SaleTaxTitle
		{
			get { return _saleTaxTitle; }
			set
			{
				_saleTaxTitle = value;
				OnPropertyChanged("SaleTaxTitle");
			}
		}
		string _saleTaxButtonColor;

		public string SaleTaxButtonColor
		{
			get { return _saleTaxButtonColor; }
			set
			{
				_saleTaxButtonColor = value;
				OnPropertyChanged("SaleTaxButtonColor");
			}
		}

		/// <summary>
		/// Builds a new HttpClient on every read, so each use of client gets its own instance and
		/// header set, read from the settings at that moment.
		/// </summary>
		public HttpClient client
		{
			get
			{

				// BaseAddress comes from ServerAddressSetting, and the Uri constructor throws when
				// that setting is null or cannot be parsed. Every request made here therefore
				// depends on it being set.
				var httpClient = new HttpClient()
				{
					BaseAddress = new Uri(_settingsService.ServerAddressSetting)
				};
				// Without a token the client carries no extra headers at all: the time offset and
				// version headers are skipped along with Authorization.
				if (!String.IsNullOrEmpty(_settingsService.JWTTokenSetting))
				{
					httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.JWTTokenSetting);
					// The value is the local offset from UTC in minutes with its sign flipped. At
					// UTC+05:00 the offset is 300, so the header carries -300; at UTC-04:00 it
					// carries 240. It is computed each time a client is built, so a daylight
					// saving change shows up on the next build.
					httpClient.DefaultRequestHeaders.Add("LocalDateTimeOffset", (TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes * -1).ToString());
					// The version comes from a platform IAppVersion that DependencyService
					// resolves on each build. Get returns null when no implementation is
					// registered, and this line then throws.
					httpClient.DefaultRequestHeaders.Add("MobileAppVersion", DependencyService.Get<IAppVersion>().GetVersion());
					httpClient.DefaultRequestHeaders.Add("X-APP-ID", "YOUR-APP-ID");
				}
				return httpClient;
			}
		}

		/// <summary>
		/// Downloads a report rendered on the server and saves it through the platform ISave under
		/// fileName with .pdf added. With no fileName the report name is used, so a report named
		/// Invoice is saved as Invoice.pdf. Because it is declared async void, callers cannot await
		/// it or catch its exceptions.
		/// </summary>
		public async void PDFReport(string reportName, object reportParams, string fileName = null)
		{

			if (fileName == null)
			{
				fileName = reportName;
			}

			// The loading dialog lasts for the using block and is disposed on the early return,
			// the normal end, or an exception, so it does not stay open after a failed download.
			using (_dialogService.Loading("Loading"))
			{
				IsBusy = true;
				var pdfstreem = await GetReportPdfStreamAsync(reportName, reportParams);
				// A null stream means ReadPdfStreamAsync has already shown its toast, so this only
				// resets IsBusy and leaves.
				if (pdfstreem == null)
				{
					IsBusy = false;
					return;
				}
				var memoryStream = new MemoryStream();
				// The response stream is copied into a MemoryStream, which is the form passed to
				// the platform saver.
				StreamToMemoryStream.CopyStream(pdfstreem, memoryStream);
				DependencyService.Get<ISave>().Save(fileName + ".pdf", "application/pdf", memoryStream);
				IsBusy = false;
			}
		}

		/// <summary>
		/// The body of a PDF request's response, or null, with a toast, when the request failed
		/// (the server could not be reached) or the server refused it.
		/// </summary>
		protected async Task<Stream> ReadPdfStreamAsync(Task<HttpResponseMessage> request)
		{
			HttpResponseMessage response;
			try
			{
				// The await sits inside the try, so a thrown failure such as an unreachable server
				// or a timeout takes the same null path as a refused request.
				response = await request;
			}
			catch (Exception)
			{
				response = null;
			}
			// When response is null, response?.IsSuccessStatusCode is a null bool?, and null !=
			// true is true. One branch therefore covers both a failed request and a non-success
			// status.
			if (response?.IsSuccessStatusCode != true)
			{
				_dialogService.ShowToast("Unable to get the PDF.");
				return null;
			}
			return await response.Content.ReadAsStreamAsync();
		}

		/// <summary>
		/// Posts reportParams serialized as JSON to the report endpoint for the active company and
		/// branch. The response body is returned as a stream; a failed request or a failure status
		/// shows a toast and returns null.
		/// </summary>
		async Task<Stream> GetReportPdfStreamAsync(string reportName, object reportParams)
		{
			// With active company C1, branch 3 and report Invoice, the path is
			// /api/C1/3/Reports/Invoice/Pdf. A relative path that starts with a slash resolves
			// from the root of BaseAddress, so any path part of the server address is dropped.
			var uri = new Uri(string.Format("/api/{0}/{1}/Reports/{2}/Pdf", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reportName), UriKind.Relative);
			var request = new HttpRequestMessage(HttpMethod.Post, uri);
			// Serialized with Newtonsoft defaults; a null reportParams becomes the JSON literal
			// null.
			var stringcontent = new StringContent(JsonConvert.SerializeObject(reportParams), Encoding.UTF8, "application/json");
			request.Content = stringcontent;
			// SendAsync is passed in unawaited so that ReadPdfStreamAsync can catch its failure. A
			// failure while building client, such as an unparsable server address, happens before
			// that task exists and is not caught there.
			return await ReadPdfStreamAsync(client.SendAsync(request));
		}

		/// <summary>
		/// url is appended after /api/{company}/, so active company C1 with url Items?active=true
		/// requests /api/C1/Items?active=true. Unlike the PDF path, exceptions from GetAsync, from
		/// reading the body or from deserializing reach the caller.
		/// </summary>
		public async Task<List<T>> GetListData<T>(string url)
		{
			var objList = new List<T>();
			var uri = new Uri("/api/" + _settingsService.ActiveCompanySetting + "/" + url, UriKind.Relative);

			var response = await client.GetAsync(uri);
			var res = await response.Content.ReadAsStringAsync();
			// Only a successful body containing '[' is deserialized. An error reply, whatever its
			// body, or any other body, such as an empty reply, yields an empty list rather than an
			// exception. A non-array body that happens to contain '[' is still passed to the
			// deserializer.
			if (response.IsSuccessStatusCode && res.Contains("["))
			{

				// A body of [] gives an empty list.
				objList = JsonConvert.DeserializeObject<List<T>>(res);

			}
			return objList;
		}

		/// <summary>
		/// Follows the same download path as PDFReport, including the default file name and IsBusy
		/// handling. The only difference is that the bytes go to ISave.Send instead of Save.
		/// </summary>
		public async void SendReport(string reportName, object reportParams, string fileName = null)
		{

			if (fileName == null)
			{
				fileName = reportName;
			}

			using (_dialogService.Loading("Loading"))
			{
				IsBusy = true;
				var pdfstreem = await GetReportPdfStreamAsync(reportName, reportParams);
				if (pdfstreem == null)
				{
					IsBusy = false;
					return;
				}
				var memoryStream = new MemoryStream();
				StreamToMemoryStream.CopyStream(pdfstreem, memoryStream);
				DependencyService.Get<ISave>().Send(fileName + ".pdf", "application/pdf", memoryStream);
				IsBusy = false;
			}
		}

	}
}
