/*
 * Fills a sale quotation from another quotation so a new draft can start from it. The header is
 * copied with today's date and Draft status, then every line is rebuilt with new discount and tax
 * rows; each line's Product and cost prices come from the supplied products list, with the prices
 * divided by the quotation's exchange rate. Customer, Currency, Discount and Tax objects are
 * shared with the source, not cloned.
 */
using System.Collections.Generic;
using LorroTix.Enumerations;
using LorroTix.Models;
using System.Linq;
using System.Collections.ObjectModel;
using System;

namespace LorroTix.Extensions
{
    public static class SaleQuotationExtensions
    {
        /// <summary>
        /// The target's Id is not assigned, and Comments and Terms are not copied. Replacing
        /// SaleQuotationDetails drops any lines the target already held.
        /// </summary>
        public static void Populate(this SaleQuotation saleQuotation, SaleQuotation source, List<Product> products)
        {
            saleQuotation.CustomerId = source.CustomerId;
            saleQuotation.CurrencyId = source.CurrencyId;
            saleQuotation.Customer = source.Customer;
            saleQuotation.Currency = source.Currency;
            // Must precede the line loop, which divides PurchasePrice and MaximumRetailPrice by
            // saleQuotation.ExchangeRate; a rate of 2 turns a product PurchasePrice of 80 into 40.
            saleQuotation.ExchangeRate = source.ExchangeRate;
            saleQuotation.Date = DateTime.Now.Date;
            saleQuotation.Reference = source.Reference;
            saleQuotation.GrossAmount = source.GrossAmount;
            saleQuotation.TaxAmount = source.TaxAmount;
            saleQuotation.DiscountPercent = source.DiscountPercent;
            saleQuotation.DiscountAmount = source.DiscountAmount;
            saleQuotation.NetAmount = source.NetAmount;
            saleQuotation.MasterGroupId = source.MasterGroupId;
            saleQuotation.QuantityCalculation = source.QuantityCalculation;
            // Always Draft, regardless of the source status.
            saleQuotation.Status = SaleQuotationStatus.Draft;
            saleQuotation.SaleQuotationDetails = new ObservableCollection<SaleQuotationDetail>();

            foreach (var sourceDetail in source.SaleQuotationDetails)
            {
                // Single throws InvalidOperationException if the products list has no product, or
                // several, with the line's ProductId; the list is searched three times per line.
                var detail = new SaleQuotationDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == sourceDetail.ProductId).PurchasePrice / saleQuotation.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / saleQuotation.ExchangeRate,
                    DiscountInPercent = sourceDetail.DiscountInPercent,
                    DiscountInAmount = sourceDetail.DiscountInAmount,
                    DiscountInPrice = sourceDetail.DiscountInPrice,
                    GrossAmount = sourceDetail.GrossAmount,
                    TaxAmount = sourceDetail.TaxAmount,
                    DiscountAmount = sourceDetail.DiscountAmount,
                    NetAmount = sourceDetail.NetAmount,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    QuantityCalculation = sourceDetail.QuantityCalculation,
                    Discounts = new ObservableCollection<SaleQuotationDetailDiscount>(),
                    Taxes = new ObservableCollection<SaleQuotationDetailTax>()
                };

                // New discount rows keep the source's Sort, type and amounts but reference the
                // same Discount object.
                foreach (var sourceDiscount in sourceDetail.Discounts)
                {
                    var discount = new SaleQuotationDetailDiscount
                    {
                        DiscountId = sourceDiscount.DiscountId,
                        Discount = sourceDiscount.Discount,
                        Sort = sourceDiscount.Sort,
                        discountType = sourceDiscount.discountType,
                        DiscountInPercent = sourceDiscount.DiscountInPercent,
                        DiscountInAmount = sourceDiscount.DiscountInAmount,
                        DiscountInPrice = sourceDiscount.DiscountInPrice,
                        DiscountAmount = sourceDiscount.DiscountAmount,
                        AppliedOn = sourceDiscount.AppliedOn,
                    };
                    detail.Discounts.Add(discount);
                }

                foreach (var sourceTax in sourceDetail.Taxes)
                {
                    // TaxRate comes from sourceTax.Tax.Rate, so every source tax row needs its Tax
                    // loaded or a NullReferenceException is thrown.
                    var tax = new SaleQuotationDetailTax
                    {
                        TaxId = sourceTax.TaxId,
                        AppliedOn = sourceTax.AppliedOn,
                        TaxRate = sourceTax.Tax.Rate,
                        Tax = sourceTax.Tax,
                        Sort = sourceTax.Sort,
                    };
                    detail.Taxes.Add(tax);
                }

                // An empty source detail collection gives a quotation with no lines.
                saleQuotation.SaleQuotationDetails.Add(detail);
            }
        }
    }
}
