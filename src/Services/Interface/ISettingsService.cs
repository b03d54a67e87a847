/*
 * Declares the app's settings as read-write properties. They cover user identity and JWT token,
 * server and store addresses, active company and branch, currency display, feature toggles with
 * their captions, default document texts and per-document PDF template ids. Clear is the only
 * method. Every member is synchronous.
 */
using System;

namespace LorroTix.Services.Interface
{
    public interface ISettingsService
    {
        /// <summary>
        /// Takes nothing and returns void, so callers cannot await or check its outcome.
        /// </summary>
        void Clear();
        string UserNameSetting { get; set; }
        /// <summary>
        /// The REST server every call and download goes to, e.g. "http://127.0.0.1:5000/".
        /// </summary>
        string ServerAddressSetting { get; set; }
        /// <summary>
        /// The stores the dashboard's version check asks, "http://itunes.apple.com/" and
        /// "https://play.google.com/" unless set.
        /// </summary>
        string AppStoreAddressSetting { get; set; }
        string PlayStoreAddressSetting { get; set; }
        /// <summary>
        /// The user id is an int while CompanyIdSetting is a Guid, so the two ids are not
        /// interchangeable.
        /// </summary>
        int UserIdSetting { get; set; }
        string JWTTokenSetting { get; set; }
        string ActiveCompanySetting { get; set; }
        Guid CompanyIdSetting { get; set; }
        string CompanyNameSetting { get; set; }
        string UserEmailSetting { get; set; }
        /// <summary>
        /// Held as an int; this interface does not fix its unit.
        /// </summary>
        int TokenExpireInSetting { get; set; }
        string CurrencySymbolSetting { get; set; }
        string CurrencyCodeSetting { get; set; }
        /// <summary>
        /// Currency is held both as an int id and as name, code and symbol strings;
        /// ShowCurrencySymbolSetting and CurrencySymbolEnableSetting are separate booleans.
        /// </summary>
        int CurrencyIdSetting { get; set; }
        string CurrencyNameSetting { get; set; }
        bool ShowCurrencySymbolSetting { get; set; }
        /// <summary>
        /// Each Enable toggle is a plain bool, and the caption properties below hold the display
        /// text paired with the master, detail A and detail B groups.
        /// </summary>
        bool MasterGroupEnableSetting { get; set; }
        bool MultipleDiscountEnableSetting { get; set; }
        int BranchIdSetting { get; set; }
        string BranchNameSetting { get; set; }
        bool BranchEnableSetting { get; set; }
        bool SalesGeographyEnableSetting { get; set; }
        bool OrderBookersOnOrderEnableSetting { get; set; }
        bool DeliveryPersonsOnOrderEnableSetting { get; set; }
        bool SalesmansOnOrderEnableSetting { get; set; }
        bool DetailGroupBEnableSetting { get; set; }
        bool DetailGroupAEnableSetting { get; set; }
        string DetailGroupACaptionSetting { get; set; }
        string MasterGroupCaptionSetting { get; set; }
        string DetailGroupBCaptionSetting { get; set; }
        bool CurrencySymbolEnableSetting { get; set; }
        bool MutipleCurrencyEnableSetting { get; set; }
        string TextField1CaptionSetting { get; set; }
        string TextField2CaptionSetting { get; set; }
        /// <summary>
        /// Default text blocks for quotation terms and invoice comments, held as plain strings.
        /// </summary>
        string SaleQuotationsTerms { get; set; }
        string SaleInvoiceComments { get; set; }
        bool IsMasterGroupRequired { get; set; }
        /// <summary>
        /// One int template id per document kind: sale quotation, invoice, delivery, order and
        /// return, purchase order and invoice, customer and vendor payment.
        /// </summary>
        int SaleQuotationPdfTemplateId { get; set; }
        int SaleInvoicePdfTemplateId { get; set; }
        int SaleDeliveryPdfTemplateId { get; set; }
        int SaleOrderPdfTemplateId { get; set; }
        int PurchaseOrderPdfTemplateId { get; set; }
        int CustomerPaymentPdfTemplateId { get; set; }
        int PurchaseInvoicePdfTemplateId { get; set; }
        int VendorPaymentPdfTemplateId { get; set; }
        int SaleReturnPdfTemplateId { get; set; }
    }
}
