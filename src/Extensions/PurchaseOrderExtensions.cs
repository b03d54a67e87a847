/*
 * Fills an existing PurchaseOrder in place as a new draft dated today, either from another
 * purchase order or from a sale order plus a chosen vendor and exchange rate. Both paths set Draft
 * status and replace the detail collection with freshly built rows. Each row's Product comes from
 * the caller's products list through Single, so that list must hold exactly one entry for every
 * product id used. Sale and retail prices are divided by the target's ExchangeRate, so that rate
 * has to be set before the detail loop runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class PurchaseOrderExtensions
    {
        /// <summary>
        /// Copies the header, totals and every detail line, with its discounts and taxes, from
        /// source into this order, giving a draft duplicate dated today instead of the source's
        /// date.
        /// </summary>
        public static void Populate(this PurchaseOrder purchaseOrder, PurchaseOrder source, List<Product> products)
		{
            purchaseOrder.VendorId = source.VendorId;
            purchaseOrder.Vendor = source.Vendor;
            purchaseOrder.CurrencyId = source.CurrencyId;
            purchaseOrder.Currency = source.Currency;
            // ExchangeRate is assigned before the detail loop because the loop divides product
            // prices by purchaseOrder.ExchangeRate, not by the source's rate.
            purchaseOrder.ExchangeRate = source.ExchangeRate;
            purchaseOrder.Date = DateTime.Now.Date;
            purchaseOrder.Reference = source.Reference;
            purchaseOrder.GrossAmount = source.GrossAmount;
            purchaseOrder.TaxAmount = source.TaxAmount;
            purchaseOrder.DiscountPercent = source.DiscountPercent;
            purchaseOrder.DiscountAmount = source.DiscountAmount;
            purchaseOrder.NetAmount = source.NetAmount;
            purchaseOrder.MasterGroupId = source.MasterGroupId;
            purchaseOrder.Status = PurchaseOrderStatus.Draft;
            // ReceiptDate changes only when the source has a Vendor with CreditLimitDays; with 30
            // credit days it becomes today plus 30 days, and otherwise the target keeps its
            // existing ReceiptDate.
            if (source.Vendor != null)
            {
                if (source.Vendor.CreditLimitDays.HasValue)
                {
                    purchaseOrder.ReceiptDate = DateTime.Now.Date.AddDays(source.Vendor.CreditLimitDays.Value);
                }
            }

            // Assigning a new collection drops any details the target already held, so calling
            // Populate twice does not duplicate rows.
            purchaseOrder.PurchaseOrderDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseOrderDetail>();
		    foreach (PurchaseOrderDetail sourceDetail in source.PurchaseOrderDetails)
		    {
                // Quantities, discounts and amounts are carried over as stored, but SalePrice and
                // MaximumRetailPrice are recomputed from the current product in the order's
                // currency: a product SalePrice of 150 at an exchange rate of 1.5 gives 100.
                // Single throws if no product, or more than one, has the line's ProductId.
                PurchaseOrderDetail detail = new PurchaseOrderDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    SalePrice = products.Single(t => t.Id == sourceDetail.ProductId).SalePrice / purchaseOrder.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / purchaseOrder.ExchangeRate,
                    DiscountInPercent = sourceDetail.DiscountInPercent,
                    DiscountInAmount = sourceDetail.DiscountInAmount,
                    DiscountInPrice = sourceDetail.DiscountInPrice,
                    GrossAmount = sourceDetail.GrossAmount,
                    TaxAmount = sourceDetail.TaxAmount,
                    DiscountAmount = sourceDetail.DiscountAmount,
                    NetAmount = sourceDetail.NetAmount,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    QuantityCalculation = sourceDetail.QuantityCalculation
                };
                // Each discount row is rebuilt as a new object with every field copied, including
                // Sort and AppliedOn.
                detail.Discounts = new System.Collections.ObjectModel.ObservableCollection<PurchaseOrderDetailDiscount>();
                foreach (PurchaseOrderDetailDiscount sourceDetailDiscount in sourceDetail.Discounts)
                {
                    PurchaseOrderDetailDiscount detailDiscount = new PurchaseOrderDetailDiscount
                    {
                        DiscountId = sourceDetailDiscount.DiscountId,
                        Discount = sourceDetailDiscount.Discount,
                        Sort = sourceDetailDiscount.Sort,
                        discountType = sourceDetailDiscount.discountType,
                        DiscountInPercent = sourceDetailDiscount.DiscountInPercent,
                        DiscountInAmount = sourceDetailDiscount.DiscountInAmount,
                        DiscountInPrice = sourceDetailDiscount.DiscountInPrice,
                        DiscountAmount = sourceDetailDiscount.DiscountAmount,
                        AppliedOn = sourceDetailDiscount.AppliedOn
                    };
                    detail.Discounts.Add(detailDiscount);
                }
                detail.Taxes = new System.Collections.ObjectModel.ObservableCollection<PurchaseOrderDetailTax>();
                foreach (PurchaseOrderDetailTax sourceDetailTax in sourceDetail.Taxes)
                {
                    // TaxRate is read from the linked Tax's Rate, not from the source row's own
                    // TaxRate, so Tax must be loaded on every source tax row.
                    PurchaseOrderDetailTax detailTax = new PurchaseOrderDetailTax
                    {
                        TaxId = sourceDetailTax.TaxId,
                        AppliedOn = sourceDetailTax.AppliedOn,
                        TaxRate = sourceDetailTax.Tax.Rate,
                        Tax = sourceDetailTax.Tax,
                        Sort = sourceDetailTax.Sort
                    };
                    detail.Taxes.Add(detailTax);
                }
                purchaseOrder.PurchaseOrderDetails.Add(detail);
            }
        }

		/// <summary>
		/// Starts a draft order for the given vendor from a sale order. Quantities and descriptions
		/// follow the sale order lines, while prices and taxes come from each product's purchase
		/// settings converted by exchangeRate.
		/// </summary>
		public static void Populate(this PurchaseOrder purchaseOrder, SaleOrder saleOrder, Vendor vendor, decimal exchangeRate, List<Product> products)
		{
            purchaseOrder.VendorId = vendor.Id;
            purchaseOrder.CurrencyId = vendor.CurrencyId;
            purchaseOrder.Currency = vendor.Currency;
            purchaseOrder.ExchangeRate = exchangeRate;
            purchaseOrder.Date = DateTime.Now.Date;
            // ReceiptDate is always today on this path; the vendor's credit days are not applied.
            purchaseOrder.ReceiptDate = DateTime.Now.Date;
            purchaseOrder.Reference = saleOrder.Reference;
            purchaseOrder.Comments = saleOrder.Comments;
            purchaseOrder.DiscountPercent = saleOrder.DiscountPercent;
            purchaseOrder.MasterGroupId = saleOrder.MasterGroupId;
            purchaseOrder.SaleOrderId = saleOrder.Id;
            purchaseOrder.SaleOrderNumber = saleOrder.Number;
            purchaseOrder.Status = PurchaseOrderStatus.Draft;

            purchaseOrder.PurchaseOrderDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseOrderDetail>();
            foreach (SaleOrderDetail saleOrderDetail in saleOrder.SaleOrderDetails)
            {
                // The product is resolved once for pricing and taxes, and Single throws if its id
                // is missing from products or appears more than once.
                Product product = products.Single(t => t.Id == saleOrderDetail.ProductId);
                // Price comes from the product's PurchasePrice divided by exchangeRate, not from
                // the sale line: a PurchasePrice of 80 at a rate of 4 gives 20 in the vendor's
                // currency. No discounts or line amounts are set here.
                PurchaseOrderDetail detail = new PurchaseOrderDetail
                {
                    PurchaseOrderId = saleOrderDetail.SaleOrderId,
                    ProductId = saleOrderDetail.ProductId,
                    Product = products.Single(t => t.Id == saleOrderDetail.ProductId),
                    AccountId = saleOrderDetail.AccountId,
                    Description = saleOrderDetail.Description,
                    Quantity = saleOrderDetail.Quantity,
                    Price = product.PurchasePrice / purchaseOrder.ExchangeRate,
                    SalePrice = product.SalePrice / purchaseOrder.ExchangeRate,
                    MaximumRetailPrice = product.MaximumRetailPrice / purchaseOrder.ExchangeRate,
                    DetailAGroupId = saleOrderDetail.DetailAGroupId,
                    DetailBGroupId = saleOrderDetail.DetailBGroupId,
                    QuantityCalculation = saleOrderDetail.QuantityCalculation
                };
                detail.Taxes = new System.Collections.ObjectModel.ObservableCollection<PurchaseOrderDetailTax>();
                // Line taxes are built from the product's PurchaseTaxes, and each of them needs
                // its Tax loaded for the Rate lookup.
                foreach (ProductPurchaseTax productTax in product.PurchaseTaxes)
                {
                    PurchaseOrderDetailTax detailTax = new PurchaseOrderDetailTax
                    {
                        TaxId = productTax.TaxId,
                        AppliedOn = productTax.AppliedOn,
                        TaxRate = productTax.Tax.Rate,
                        Tax = productTax.Tax,
                        Sort = productTax.Sort
                    };
                    detail.Taxes.Add(detailTax);
                }
                purchaseOrder.PurchaseOrderDetails.Add(detail);
            }
        }
    }
}
