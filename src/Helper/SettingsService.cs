/*
 * Keeps the app's user, company and feature preferences in the persistent key-value store from
 * Plugin.Settings, with one string key per value. Each property calls GetValueOrDefault on every
 * get, so nothing is cached in the class, and calls AddOrUpdateValue on every set, so a write
 * takes effect at once. Clear overwrites most keys with the same defaults their getters fall back
 * to, so those getters then read as they would on a first run. Keys that Clear does not list keep
 * what was stored. The key strings, not the property names, are what the store persists, and
 * several properties read keys whose names differ from their own.
 */
using Plugin.Settings.Abstractions;
using System;
using LorroTix.Services.Interface;
using Plugin.Settings;
using Plugin.Connectivity;

namespace LorroTix.Helper
{
    /// <summary>
    /// All state lives in the store reached through _settings and the class holds no copies, so a
    /// value set through one instance is what a later get through another instance on the same
    /// store returns.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Store handle taken once in the constructor and never replaced (readonly); every property
        /// and Clear read and write through it.
        /// </summary>
        private readonly ISettings _settings;
        #region Setting Constants
        /// <summary>
        /// These constant strings are the keys under which values are persisted. Changing the text
        /// of one means existing installs no longer find their stored entry, and the getter
        /// silently returns its default instead.
        /// </summary>
        private const string UserName = "UserName";
        private const string CompanyName = "CompanyName";
        private const string CompanyId = "CompanyId";
        private const string UserId = "UserId";
        private const string JWTToken = "JWTToken";
        private const string TokenExpireIn = "TokenExpireIn";
        /// <summary>
        /// ActiveCompany is not written by Clear, so its value survives a Clear.
        /// </summary>
        private const string ActiveCompany = "ActiveCompany";

        private const string CurrencySymbol = "CurrencySymbol";
        private const string CurrencyCode = "CurrencyCode";
        private const string CurrencyId = "CurrencyId";
        private const string CurrencyName = "CurrencyName";
        private const string ShowCurrencySymbol = "ShowCurrencySymbol";
        private const string MasterGroupEnable = "MasterGroupEnable";
        private const string MultipleDiscountEnable = "MultipleDiscountEnable";
        private const string BranchId = "BranchId";
        private const string EnableBranch = "EnableBranch";
        private const string BranchName = "BranchName";
        private const string SalesGeographyEnable = "SalesGeographyEnable";
        private const string OrderBookersOnOrderEnable = "OrderBookersOnOrderEnable";
        private const string DeliveryPersonsOnOrderEnable = "DeliveryPersonsOnOrderEnable";
        private const string SalesmansOnOrderEnable = "SalesmansOnOrderEnable";
        private const string DimensionEnable = "DimensionEnable";
        private const string ProjectEnable = "ProjectEnable";
        private const string ProjectCaption = "ProjectCaption";
        private const string MasterGroupCaption = "MasterGroupCaption";
        private const string DimensionCaption = "DimensionCaption";
        private const string TextField1Caption = "TextField1Caption";
        private const string TextField2Caption = "TextField2Caption";
        private const string CurrencySymbolEnable = "CurrencySymbolEnable";
        private const string MutipleCurrencyEnable = "MutipleCurrencyEnable";
        private const string UserEmail = "UserEmail";
        /// <summary>
        /// ServerAddress, AppStoreAddress and PlayStoreAddress are the only private keys whose
        /// getters fall back to a non-empty value. Every other getter defaults to an empty string,
        /// 0, false or Guid.Empty.
        /// </summary>
        private const string ServerAddress = "ServerAddress";
        private const string AppStoreAddress = "AppStoreAddress";
        private const string PlayStoreAddress = "PlayStoreAddress";

        /// <summary>
        /// The template keys are public so code outside this class can use the same key strings.
        /// Their properties store an int id, and 0 is both the getter default and the value Clear
        /// writes for the keys it lists.
        /// </summary>
        public const string SaleQuotationPdfTemplate = "SaleQuotationPdfTemplate";
        public const string SaleInvoicePdfTemplate = "SaleInvoicePdfTemplate";
        public const string SaleDeliveryPdfTemplate = "SaleDeliveryPdfTemplate";
        public const string SaleOrderPdfTemplate = "SaleOrderPdfTemplate";
        public const string CustomerPaymentPdfTemplate = "CustomerPaymentPdfTemplate";
        public const string PurchaseOrderPdfTemplate = "PurchaseOrderPdfTemplate";
        public const string PurchaseInvoicePdfTemplate = "PurchaseInvoicePdfTemplate";
        public const string VendorPaymentPdfTemplate = "VendorPaymentPdfTemplate";
        public const string SaleReturnPdfTemplate = "SaleReturnPdfTemplate";
        #endregion
        /// <summary>
        /// Only fetches the store handle and reads no value, so building the service does not touch
        /// stored data.
        /// </summary>
        public SettingsService()
        {
            _settings = CrossSettings.Current;
        }

        /// <summary>
        /// Writes each key's getter default rather than removing the key, so later reads give the
        /// same result as an empty store would. For example, UserIdSetting reads 0 and
        /// CompanyIdSetting reads Guid.Empty after this runs. Keys absent from this list, such as
        /// ActiveCompany and the three address keys, keep their last values.
        /// </summary>
        public void Clear()
        {
            _settings.AddOrUpdateValue(UserName, "");
            _settings.AddOrUpdateValue(UserId, 0);
            _settings.AddOrUpdateValue(JWTToken, "");
            _settings.AddOrUpdateValue(TokenExpireIn, 0);
            _settings.AddOrUpdateValue(CurrencySymbol, "");
            _settings.AddOrUpdateValue(CurrencyCode, "");
            _settings.AddOrUpdateValue(CurrencyId, 0);
            _settings.AddOrUpdateValue(CurrencyName, "");
            _settings.AddOrUpdateValue(ShowCurrencySymbol, false);
            _settings.AddOrUpdateValue(MasterGroupEnable, false);
            _settings.AddOrUpdateValue(MultipleDiscountEnable, false);
            _settings.AddOrUpdateValue(EnableBranch, false);
            _settings.AddOrUpdateValue(BranchId, 0);
            _settings.AddOrUpdateValue(BranchName, "");
            _settings.AddOrUpdateValue(SalesGeographyEnable, false);
            _settings.AddOrUpdateValue(OrderBookersOnOrderEnable, false);
            _settings.AddOrUpdateValue(DeliveryPersonsOnOrderEnable, false);
            _settings.AddOrUpdateValue(SalesmansOnOrderEnable, false);
            _settings.AddOrUpdateValue(DimensionEnable, false);
            _settings.AddOrUpdateValue(ProjectEnable, false);
            _settings.AddOrUpdateValue(ProjectCaption, "");
            _settings.AddOrUpdateValue(MasterGroupCaption, "");
            _settings.AddOrUpdateValue(DimensionCaption, "");
            _settings.AddOrUpdateValue(TextField1Caption, "");
            _settings.AddOrUpdateValue(TextField2Caption, "");
            _settings.AddOrUpdateValue(CurrencySymbolEnable, false);
            _settings.AddOrUpdateValue(MutipleCurrencyEnable, false);
            _settings.AddOrUpdateValue(CompanyName, "");
            // Guid.Empty matches the fallback in CompanyIdSetting, so a cleared company id cannot
            // be told apart from one that was never stored.
            _settings.AddOrUpdateValue(CompanyId, Guid.Empty);
            _settings.AddOrUpdateValue(UserEmail, "");

            // These four keys are written as string literals both here and in their properties
            // below. The two places must carry identical text, or Clear resets an entry other than
            // the one the property reads.
            _settings.AddOrUpdateValue("IsTokenValid", false);
            _settings.AddOrUpdateValue("SaleQuotationsTerms", "");
            _settings.AddOrUpdateValue("SaleInvoiceComments", "");

            _settings.AddOrUpdateValue("IsMasterGroupRequired", false);

            // Each listed template id goes back to 0, the same value its getter returns when no
            // entry exists.
            _settings.AddOrUpdateValue(SaleQuotationPdfTemplate, 0);
            _settings.AddOrUpdateValue(SaleInvoicePdfTemplate, 0);
            _settings.AddOrUpdateValue(CustomerPaymentPdfTemplate, 0);
            _settings.AddOrUpdateValue(PurchaseOrderPdfTemplate, 0);
            _settings.AddOrUpdateValue(PurchaseInvoicePdfTemplate, 0);
            _settings.AddOrUpdateValue(VendorPaymentPdfTemplate, 0);
            _settings.AddOrUpdateValue(SaleReturnPdfTemplate, 0);
        }

        #region Settings Properties

        ///<summery>
        ///UserNameSetting
        /// Stores UserName information
        ///</summery>
        public string UserNameSetting
        {
            get
            {
                // Falls back to an empty string when the key has no entry, and Clear writes that
                // same empty string, so an empty result can mean either state.
                return _settings.GetValueOrDefault(UserName, "");
            }
            set
            {
                // Stores value as passed, with no trimming or check. The next get returns it until
                // another set or Clear overwrites it.
                _settings.AddOrUpdateValue(UserName, value);
            }
        }

        /// <summary>
        /// Set by the start; Clear leaves it as it is.
        /// </summary>
        public string ServerAddressSetting
        {
            get
            {
                // The fallback here is a built-in address used only while nothing has ever been
                // stored under this key. Once a value is set, the fallback is no longer reached,
                // because Clear does not remove or reset the entry.
                return _settings.GetValueOrDefault(ServerAddress, "http://127.0.0.1:5000/");
            }
            set
            {
                _settings.AddOrUpdateValue(ServerAddress, value);
            }
        }

        /// <summary>
        /// The App Store and Play Store the dashboard's version check asks; the start may point
        /// them elsewhere. Clear leaves them as they are.
        /// </summary>
        public string AppStoreAddressSetting
        {
            get
            {
                // Used as given by the getter. The store holds no value for this key until a
                // setter is first called.
                return _settings.GetValueOrDefault(AppStoreAddress, "http://itunes.apple.com/");
            }
            set
            {
                _settings.AddOrUpdateValue(AppStoreAddress, value);
            }
        }

        public string PlayStoreAddressSetting
        {
            get
            {
                // Follows the same pattern as AppStoreAddressSetting but uses its own key and
                // fallback, so each store address can be changed independently.
                return _settings.GetValueOrDefault(PlayStoreAddress, "https://play.google.com/");
            }
            set
            {
                _settings.AddOrUpdateValue(PlayStoreAddress, value);
            }
        }

        ///<summery>
        ///UserIdSetting
        /// Stores UserId information
        ///</summery>
        public int UserIdSetting
        {
            get
            {
                // 0 is returned both when no user id has been stored and after Clear.
                return _settings.GetValueOrDefault(UserId, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(UserId, value);
            }
        }

        ///<summery>
        ///JWTTokenSetting
        /// Stores JWTToken information
        ///</summery>
        public string JWTTokenSetting
        {
            get
            {
                // An empty string stands for "no token stored", both before the first set and
                // after Clear.
                return _settings.GetValueOrDefault(JWTToken, "");
            }
            set
            {
                _settings.AddOrUpdateValue(JWTToken, value);
            }
        }

        ///<summery>
        ///TokenExpireInSetting
        /// Stores TokenExpireIn information
        ///</summery>
        public int TokenExpireInSetting
        {
            get
            {
                // Stored as a plain int that this class does not interpret. It reads 0 when unset
                // or cleared.
                return _settings.GetValueOrDefault(TokenExpireIn, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(TokenExpireIn, value);
            }
        }
        /// <summary>
        /// Kept as a string, separate from CompanyIdSetting (a Guid) and CompanyNameSetting, and
        /// setting one does not change the others. AccountLedgerReportService sends this value with
        /// every ledger report request.
        /// </summary>
        public string ActiveCompanySetting
        {
            get
            {
                return _settings.GetValueOrDefault(ActiveCompany, "");
            }
            set
            {
                _settings.AddOrUpdateValue(ActiveCompany, value);
            }
        }
        public string CurrencySymbolSetting
        {
            get
            {
                return _settings.GetValueOrDefault(CurrencySymbol, "");
            }
            set
            {
                _settings.AddOrUpdateValue(CurrencySymbol, value);
            }
        }
        public string CurrencyCodeSetting
        {
            get
            {
                return _settings.GetValueOrDefault(CurrencyCode, "");
            }
            set
            {
                _settings.AddOrUpdateValue(CurrencyCode, value);
            }
        }
        /// <summary>
        /// Stored as an int, independent of CurrencyCodeSetting and CurrencyNameSetting. Callers
        /// must keep the three consistent themselves.
        /// </summary>
        public int CurrencyIdSetting
        {
            get
            {
                return _settings.GetValueOrDefault(CurrencyId, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(CurrencyId, value);
            }
        }
        public string CurrencyNameSetting
        {
            get
            {
                return _settings.GetValueOrDefault(CurrencyName, "");
            }
            set
            {
                _settings.AddOrUpdateValue(CurrencyName, value);
            }
        }

        /// <summary>
        /// This key is separate from CurrencySymbolEnable further down, and each flag is read and
        /// cleared on its own.
        /// </summary>
        public bool ShowCurrencySymbolSetting
        {
            get
            {
                return _settings.GetValueOrDefault(ShowCurrencySymbol, false);
            }
            set
            {
                _settings.AddOrUpdateValue(ShowCurrencySymbol, value);
            }
        }
        /// <summary>
        /// The property name and the key differ in word order; the persisted key is EnableBranch.
        /// </summary>
        public bool BranchEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(EnableBranch, false);
            }
            set
            {
                _settings.AddOrUpdateValue(EnableBranch, value);
            }
        }
        /// <summary>
        /// Sent alongside ActiveCompanySetting by the ledger report calls. It reads 0 when unset or
        /// after Clear.
        /// </summary>
        public int BranchIdSetting
        {
            get
            {
                return _settings.GetValueOrDefault(BranchId, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(BranchId, value);
            }
        }
        public string BranchNameSetting
        {
            get
            {
                return _settings.GetValueOrDefault(BranchName, "");
            }
            set
            {
                _settings.AddOrUpdateValue(BranchName, value);
            }
        }

        /// <summary>
        /// This flag is independent of IsMasterGroupRequired, and neither property changes the
        /// other.
        /// </summary>
        public bool MasterGroupEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(MasterGroupEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(MasterGroupEnable, value);
            }
        }
        public bool SalesGeographyEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(SalesGeographyEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(SalesGeographyEnable, value);
            }
        }
        public bool MultipleDiscountEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(MultipleDiscountEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(MultipleDiscountEnable, value);
            }
        }
        public bool SalesmansOnOrderEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(SalesmansOnOrderEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(SalesmansOnOrderEnable, value);
            }
        }
        public bool OrderBookersOnOrderEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(OrderBookersOnOrderEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(OrderBookersOnOrderEnable, value);
            }
        }
        public bool DeliveryPersonsOnOrderEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(DeliveryPersonsOnOrderEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(DeliveryPersonsOnOrderEnable, value);
            }
        }

        /// <summary>
        /// Persisted under the DimensionEnable key even though the property is named DetailGroupB.
        /// Renaming the key would orphan values already stored by existing installs.
        /// </summary>
        public bool DetailGroupBEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(DimensionEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(DimensionEnable, value);
            }
        }
        /// <summary>
        /// Persisted under the ProjectEnable key. The DetailGroupA properties pair with the Project
        /// keys and the DetailGroupB properties pair with the Dimension keys.
        /// </summary>
        public bool DetailGroupAEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(ProjectEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(ProjectEnable, value);
            }
        }
        /// <summary>
        /// Reads and writes the ProjectCaption key, the caption paired with
        /// DetailGroupAEnableSetting.
        /// </summary>
        public string DetailGroupACaptionSetting
        {
            get
            {
                return _settings.GetValueOrDefault(ProjectCaption, "");
            }
            set
            {
                _settings.AddOrUpdateValue(ProjectCaption, value);
            }
        }
        public string MasterGroupCaptionSetting
        {
            get
            {
                return _settings.GetValueOrDefault(MasterGroupCaption, "");
            }
            set
            {
                _settings.AddOrUpdateValue(MasterGroupCaption, value);
            }
        }
        /// <summary>
        /// Reads and writes the DimensionCaption key, the caption paired with
        /// DetailGroupBEnableSetting.
        /// </summary>
        public string DetailGroupBCaptionSetting
        {
            get
            {
                return _settings.GetValueOrDefault(DimensionCaption, "");
            }
            set
            {
                _settings.AddOrUpdateValue(DimensionCaption, value);
            }
        }
        /// <summary>
        /// The two text field captions use separate keys and both default to an empty string.
        /// </summary>
        public string TextField1CaptionSetting
        {
            get
            {
                return _settings.GetValueOrDefault(TextField1Caption, "");
            }
            set
            {
                _settings.AddOrUpdateValue(TextField1Caption, value);
            }
        }
        public string TextField2CaptionSetting
        {
            get
            {
                return _settings.GetValueOrDefault(TextField2Caption, "");
            }
            set
            {
                _settings.AddOrUpdateValue(TextField2Caption, value);
            }
        }
        public bool CurrencySymbolEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(CurrencySymbolEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(CurrencySymbolEnable, value);
            }
        }
        /// <summary>
        /// The getter and setter must use the same key constant. The key text is what is stored,
        /// whatever the property is named.
        /// </summary>
        public bool MutipleCurrencyEnableSetting
        {
            get
            {
                return _settings.GetValueOrDefault(MutipleCurrencyEnable, false);
            }
            set
            {
                _settings.AddOrUpdateValue(MutipleCurrencyEnable, value);
            }
        }
        public string CompanyNameSetting
        {
            get
            {
                return _settings.GetValueOrDefault(CompanyName, "");
            }
            set
            {
                _settings.AddOrUpdateValue(CompanyName, value);
            }
        }
        public Guid CompanyIdSetting
        {
            get
            {
                // Guid.Empty is the fallback, matching what Clear writes.
                return _settings.GetValueOrDefault(CompanyId, Guid.Empty);
            }
            set
            {
                _settings.AddOrUpdateValue(CompanyId, value);
            }
        }

        ///<summery>
        ///UserEmailSetting
        /// Stores UserEmail information
        ///</summery>
        public string UserEmailSetting
        {
            get
            {
                return _settings.GetValueOrDefault(UserEmail, "");
            }
            set
            {
                _settings.AddOrUpdateValue(UserEmail, value);
            }
        }

        /// <summary>
        /// Stored as its own flag under a literal key. It is not derived from JWTTokenSetting or
        /// TokenExpireInSetting, so callers must update it themselves when the token changes.
        /// </summary>
        public bool IsTokenValid
        {
            get
            {
                return _settings.GetValueOrDefault("IsTokenValid", false);
            }
            set
            {
                _settings.AddOrUpdateValue("IsTokenValid", value);
            }
        }
        /// <summary>
        /// Uses a literal key that must match the one written in Clear.
        /// </summary>
        public string SaleQuotationsTerms
        {
            get
            {
                return _settings.GetValueOrDefault("SaleQuotationsTerms", "");
            }
            set
            {
                _settings.AddOrUpdateValue("SaleQuotationsTerms", value);
            }
        }
        public string SaleInvoiceComments
        {
            get
            {
                return _settings.GetValueOrDefault("SaleInvoiceComments", "");
            }
            set
            {
                _settings.AddOrUpdateValue("SaleInvoiceComments", value);
            }
        }

        /// <summary>
        /// Uses a literal key that must match the one written in Clear.
        /// </summary>
        public bool IsMasterGroupRequired
        {
            get
            {
                return _settings.GetValueOrDefault("IsMasterGroupRequired", false);
            }
            set
            {
                _settings.AddOrUpdateValue("IsMasterGroupRequired", value);
            }

        }

        /// <summary>
        /// Each template id property reads and writes the public key constant of the same base
        /// name, and 0 is the getter fallback.
        /// </summary>
        public int SaleQuotationPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(SaleQuotationPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(SaleQuotationPdfTemplate, value);
            }
        }

        public int SaleInvoicePdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(SaleInvoicePdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(SaleInvoicePdfTemplate, value);
            }
        }

        public int SaleDeliveryPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(SaleDeliveryPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(SaleDeliveryPdfTemplate, value);
            }
        }

        public int SaleOrderPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(SaleOrderPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(SaleOrderPdfTemplate, value);
            }
        }

        public int CustomerPaymentPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(CustomerPaymentPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(CustomerPaymentPdfTemplate, value);
            }
        }

        public int PurchaseOrderPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(PurchaseOrderPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(PurchaseOrderPdfTemplate, value);
            }
        }

        public int PurchaseInvoicePdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(PurchaseInvoicePdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(PurchaseInvoicePdfTemplate, value);
            }
        }

        public int VendorPaymentPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(VendorPaymentPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(VendorPaymentPdfTemplate, value);
            }
        }

        public int SaleReturnPdfTemplateId
        {
            get
            {
                return _settings.GetValueOrDefault(SaleReturnPdfTemplate, 0);
            }
            set
            {
                _settings.AddOrUpdateValue(SaleReturnPdfTemplate, value);
            }
        }
        #endregion
    }
}
