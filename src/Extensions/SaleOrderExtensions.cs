/*
 * Fills a sale order from another sale order or from a sale quotation, so a new draft can start
 * from an existing document. Both overloads copy the header, reset the date to today and the
 * status to Draft, then rebuild every line with new discount and tax rows. Each line's Product
 * comes from the supplied products list, and its purchase and maximum retail prices are divided by
 * the order's exchange rate. Related objects such as Customer, Currency, Discount and Tax are
 * shared by reference, not cloned.
 */
using System.Collections.Generic;
using LorroTix.Enumerations;
using LorroTix.Models;
using System.Linq;
using System.Collections.ObjectModel;
using System;

namespace LorroTix.Extensions
{
    public static class SaleOrderExtensions
    {
        /// <summary>
        /// Copies a sale order into this one as a new draft. The target's Id is never assigned, and
        /// Comments and the header QuantityCalculation are not set here, unlike the quotation
        /// overload. Any lines the target already had are discarded when SaleOrderDetails is
        /// replaced below.
        /// </summary>
        public static void Populate(this SaleOrder saleOrder, SaleOrder source, List<Product> products)
        {
            saleOrder.CustomerId = source.CustomerId;
            saleOrder.CurrencyId = source.CurrencyId;
            saleOrder.Customer = source.Customer;
            saleOrder.Currency = source.Currency;
            // ExchangeRate must be copied before the line loop, since each line's PurchasePrice
            // and MaximumRetailPrice are divided by saleOrder.ExchangeRate; for example a product
            // PurchasePrice of 150 at a rate of 1.5 gives 100.
            saleOrder.ExchangeRate = source.ExchangeRate;
            // Date is today's date with the time part zeroed, not the source date.
            saleOrder.Date = DateTime.Now.Date;
            saleOrder.Reference = source.Reference;
            // Totals are copied as stored; nothing here recalculates them from the lines.
            saleOrder.GrossAmount = source.GrossAmount;
            saleOrder.TaxAmount = source.TaxAmount;
            saleOrder.DiscountPercent = source.DiscountPercent;
            saleOrder.DiscountAmount = source.DiscountAmount;
            saleOrder.NetAmount = source.NetAmount;
            saleOrder.MasterGroupId = source.MasterGroupId;
            // The copy always starts as Draft, whatever the source status was.
            saleOrder.Status = SaleOrderStatus.Draft;
            // A new collection replaces any existing lines, so calling Populate twice does not
            // duplicate them.
            saleOrder.SaleOrderDetails = new ObservableCollection<SaleOrderDetail>();

            // source.SaleOrderDetails must not be null; an empty collection yields an order with
            // no lines.
            foreach (var sourceDetail in source.SaleOrderDetails)
            {
                // Prices, discounts and amounts are taken from the source line, but Product and
                // both cost prices come from the products list. Single throws
                // InvalidOperationException when no product, or more than one, has the line's
                // ProductId, so the list must hold each referenced product exactly once.
                var detail = new SaleOrderDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == sourceDetail.ProductId).PurchasePrice / saleOrder.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / saleOrder.ExchangeRate,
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
                    Discounts = new ObservableCollection<SaleOrderDetailDiscount>(),
                    Taxes = new ObservableCollection<SaleOrderDetailTax>()
                };

                // Each discount row is a new object, so editing the copy's rows leaves the source
                // rows untouched, though both point at the same Discount.
                foreach (var sourceDiscount in sourceDetail.Discounts)
                {
                    var discount = new SaleOrderDetailDiscount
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

                // TaxRate is read from sourceTax.Tax.Rate, so the rate held by the linked Tax is
                // used and each source tax row must have Tax loaded; a null Tax throws
                // NullReferenceException.
                foreach (var sourceTax in sourceDetail.Taxes)
                {
                    var tax = new SaleOrderDetailTax
                    {
                        TaxId = sourceTax.TaxId,
                        AppliedOn = sourceTax.AppliedOn,
                        TaxRate = sourceTax.Tax.Rate,
                        Tax = sourceTax.Tax,
                        Sort = sourceTax.Sort,
                    };
                    detail.Taxes.Add(tax);
                }

                saleOrder.SaleOrderDetails.Add(detail);
            }
        }

        /// <summary>
        /// Converts a sale quotation into a draft sale order. Besides the fields the order copy
        /// sets, it links back through SaleQuotationId, takes Comments from the quotation's Terms
        /// and copies the header QuantityCalculation.
        /// </summary>
        public static void Populate(this SaleOrder saleOrder, SaleQuotation saleQuotation, List<Product> products)
        {
            saleOrder.SaleQuotationId = saleQuotation.Id;
            saleOrder.CustomerId = saleQuotation.CustomerId;
            saleOrder.CurrencyId = saleQuotation.CurrencyId;
            saleOrder.Customer = saleQuotation.Customer;
            saleOrder.Currency = saleQuotation.Currency;
            // Set before the lines for the same reason as in the order copy: the line cost prices
            // divide by this rate.
            saleOrder.ExchangeRate = saleQuotation.ExchangeRate;
            saleOrder.Date = DateTime.Now.Date;
            saleOrder.Reference = saleQuotation.Reference;
            saleOrder.Comments = saleQuotation.Terms;
            saleOrder.GrossAmount = saleQuotation.GrossAmount;
            saleOrder.TaxAmount = saleQuotation.TaxAmount;
            saleOrder.DiscountPercent = saleQuotation.DiscountPercent;
            saleOrder.DiscountAmount = saleQuotation.DiscountAmount;
            saleOrder.NetAmount = saleQuotation.NetAmount;
            saleOrder.MasterGroupId = saleQuotation.MasterGroupId;
            saleOrder.QuantityCalculation = saleQuotation.QuantityCalculation;
            saleOrder.Status = SaleOrderStatus.Draft;
            saleOrder.SaleOrderDetails = new ObservableCollection<SaleOrderDetail>();

            // Each quotation line becomes an order line by the same rules as the order copy:
            // Product is looked up with Single, cost prices are divided by the exchange rate, and
            // Tax must be loaded on every tax row.
            foreach (var saleQuotationDetail in saleQuotation.SaleQuotationDetails)
            {
                var detail = new SaleOrderDetail
                {
                    ProductId = saleQuotationDetail.ProductId,
                    Product = products.Single(t => t.Id == saleQuotationDetail.ProductId),
                    AccountId = saleQuotationDetail.AccountId,
                    Description = saleQuotationDetail.Description,
                    Quantity = saleQuotationDetail.Quantity,
                    Price = saleQuotationDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == saleQuotationDetail.ProductId).PurchasePrice / saleOrder.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == saleQuotationDetail.ProductId).MaximumRetailPrice / saleOrder.ExchangeRate,
                    DiscountInPercent = saleQuotationDetail.DiscountInPercent,
                    DiscountInAmount = saleQuotationDetail.DiscountInAmount,
                    DiscountInPrice = saleQuotationDetail.DiscountInPrice,
                    GrossAmount = saleQuotationDetail.GrossAmount,
                    TaxAmount = saleQuotationDetail.TaxAmount,
                    DiscountAmount = saleQuotationDetail.DiscountAmount,
                    NetAmount = saleQuotationDetail.NetAmount,
                    DetailAGroupId = saleQuotationDetail.DetailAGroupId,
                    DetailBGroupId = saleQuotationDetail.DetailBGroupId,
                    QuantityCalculation = saleQuotationDetail.QuantityCalculation,
                    Discounts = new ObservableCollection<SaleOrderDetailDiscount>(),
                    Taxes = new ObservableCollection<SaleOrderDetailTax>()
                };

                foreach (var sourceDiscount in saleQuotationDetail.Discounts)
                {
                    var discount = new SaleOrderDetailDiscount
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

                foreach (var sourceTax in saleQuotationDetail.Taxes)
                {
                    var tax = new SaleOrderDetailTax
                    {
                        TaxId = sourceTax.TaxId,
                        AppliedOn = sourceTax.AppliedOn,
                        TaxRate = sourceTax.Tax.Rate,
                        Tax = sourceTax.Tax,
                        Sort = sourceTax.Sort,
                    };
                    detail.Taxes.Add(tax);
                }

                saleOrder.SaleOrderDetails.Add(detail);
            }
        }
    }
}
