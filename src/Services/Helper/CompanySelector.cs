/*
 * Copies a chosen Company into the settings store and the shared decimal setting in one
 * synchronous pass. Only a currency change triggers a lookup through ICompanyService. The branch
 * choice reads the previous BranchIdSetting before overwriting it, so the branch stored before the
 * call decides which branch survives.
 */
using System.Linq;
using System.Threading.Tasks;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services.Helper
{
    public class CompanySelector : ICompanySelector
    {
        /// <summary>
        /// Used only for the currency lookup.
        /// </summary>
        private readonly ICompanyService _companyService;

        public CompanySelector(ICompanyService companyService)
        {
            _companyService = companyService;
        }

        /// <summary>
        /// A new currency takes its stored name, code and symbol from the local currency table, as
        /// the sync does; the sync fills them in when that table lacks it. The stored branch is
        /// kept while the company has it, else the main branch (or the first) is taken.
        /// </summary>
        public Task SelectAsync(ISettingsService settingsService, Company company)
        {
            settingsService.ActiveCompanySetting = company.Slug;
            settingsService.CompanyIdSetting = company.Id;
            settingsService.CompanyNameSetting = company.Name;
            // Decimals is static, so the company's decimal places apply to every DecimalConverter
            // at once.
            LorroTix.Converters.DecimalConverter.Decimals = company.DecimalPlaces;

            // Comparing with the stored id skips the lookup on a reselect: with stored id 3 and
            // company currency 3 the names stay, while stored 3 and company 5 reloads them.
            if (settingsService.CurrencyIdSetting != company.CurrencyId)
            {
                // The id is written before the lookup, and the ?? fallbacks store empty strings
                // wherever the currency has no name, code or symbol.
                settingsService.CurrencyIdSetting = company.CurrencyId;
                var currency = _companyService.GetCurrency(company.CurrencyId);
                settingsService.CurrencyNameSetting = currency.Name ?? "";
                settingsService.CurrencyCodeSetting = currency.Code ?? "";
                settingsService.CurrencySymbolSetting = currency.Symbol ?? "";
            }
            // The show-symbol and enable-symbol settings both take the same company flag.
            settingsService.ShowCurrencySymbolSetting = company.CurrencySymbol;
            settingsService.CurrencySymbolEnableSetting = company.CurrencySymbol;
            settingsService.MutipleCurrencyEnableSetting = company.MultiCurrency;

            settingsService.MasterGroupEnableSetting = company.EnableMasterGroups;
            settingsService.MasterGroupCaptionSetting = company.MasterGroupCaption;
            settingsService.IsMasterGroupRequired = company.IsMasterGroupRequired;
            settingsService.MultipleDiscountEnableSetting = company.EnableMultipleDiscount;
            settingsService.SalesGeographyEnableSetting = company.EnableSalesGeography;
            settingsService.OrderBookersOnOrderEnableSetting = company.EnableOrderBookersOnOrder;
            settingsService.DeliveryPersonsOnOrderEnableSetting = company.EnableDeliveryPersonsOnOrder;
            settingsService.SalesmansOnOrderEnableSetting = company.EnableSalesmansOnOrder;
            settingsService.DetailGroupAEnableSetting = company.EnableDetailAGroups;
            settingsService.DetailGroupACaptionSetting = company.DetailAGroupCaption;
            settingsService.DetailGroupBEnableSetting = company.EnableDetailBGroups;
            settingsService.DetailGroupBCaptionSetting = company.DetailBGroupCaption;
            settingsService.TextField1CaptionSetting = company.TextField1Caption;
            settingsService.TextField2CaptionSetting = company.TextField2Caption;
            settingsService.SaleQuotationsTerms = company.SaleQuotationsTerms;
            settingsService.SaleInvoiceComments = company.SaleInvoiceComments;

            // Template ids are copied as they come, with no lookup.
            settingsService.SaleQuotationPdfTemplateId = company.SaleQuotationPdfTemplate;
            settingsService.SaleInvoicePdfTemplateId = company.SaleInvoicePdfTemplate;
            settingsService.SaleDeliveryPdfTemplateId = company.SaleDeliveryPdfTemplate;
            settingsService.SaleOrderPdfTemplateId = company.SaleOrderPdfTemplate;
            settingsService.CustomerPaymentPdfTemplateId = company.CustomerPaymentPdfTemplate;
            settingsService.PurchaseOrderPdfTemplateId = company.PurchaseOrderPdfTemplate;
            settingsService.PurchaseInvoicePdfTemplateId = company.PurchaseInvoicePdfTemplate;
            settingsService.VendorPaymentPdfTemplateId = company.VendorPaymentPdfTemplate;
            settingsService.SaleReturnPdfTemplateId = company.SaleReturnPdfTemplate;

            // Written even when the company has no branches; in that case the stored branch id and
            // name stay as they were.
            settingsService.BranchEnableSetting = company.EnableBranch;
            var branches = company.Branches;
            if (branches != null && branches.Any())
            {
                // Example: with stored id 7 and branches 2 (main) and 5, branch 2 is taken; with
                // stored id 5, branch 5 is kept; with no main branch and no match, the first
                // branch, 2, is taken.
                var branch = branches.FirstOrDefault(x => x.Id == settingsService.BranchIdSetting)
                             ?? branches.FirstOrDefault(x => x.IsMain)
                             ?? branches.First();
                settingsService.BranchIdSetting = branch.Id;
                settingsService.BranchNameSetting = branch.Name;
            }
            // Every write above has already happened by the time the completed task is returned.
            return Task.CompletedTask;
        }
    }
}
