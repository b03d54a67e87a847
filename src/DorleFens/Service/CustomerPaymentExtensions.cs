/*
 * Turns a sale invoice's received amount into a draft customer payment by copying the invoice's
 * header fields, recording the whole amount as one cash payment line, and settling it against that
 * same invoice.
 */
using LorroTix.Enumerations;
using LorroTix.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DorleFens.Service
{
    public static class CustomerPaymentExtensions
    {
        public static void Populate(this CustomerPayment payment, SaleInvoice saleInvoice)
        {
            payment.CustomerId = saleInvoice.CustomerId;
            payment.Date = saleInvoice.Date;
            payment.Reference = saleInvoice.Reference;
            payment.CurrencyId = saleInvoice.CurrencyId;
            payment.ExchangeRate = saleInvoice.ExchangeRate;
            payment.TotalAmount = saleInvoice.ReceivedAmount;
            payment.Comments = saleInvoice.Comments;
            payment.Status = CustomerPaymentStatus.Draft;
            // Each collection is replaced rather than appended to, so any details, adjustments or
            // settlements already on the payment are discarded.
            payment.CustomerPaymentDetails = new ObservableCollection<CustomerPaymentDetail>();
            payment.CustomerPaymentAdjustments = new List<CustomerPaymentAdjustment>();
            payment.CustomerPaymentDetails.Add(new CustomerPaymentDetail
            {
                PaymentMode = PaymentModes.Cash,
                Reference = saleInvoice.PaymentReference,
                AccountId = saleInvoice.AccountId,
                Account = saleInvoice.Account,
                Amount = saleInvoice.ReceivedAmount
            });

            // add settlement detail as sales invoice
            payment.CustomerPaymentSettlementDetails = new List<CustomerPaymentSettlementDetail>();
            // The settled amount is capped at the invoice's net amount: received 120 against net
            // 100 settles 100, while received 80 settles 80.
            payment.CustomerPaymentSettlementDetails.Add(new CustomerPaymentSettlementDetail
            {
                 AdjustedAmount = saleInvoice.ReceivedAmount >= saleInvoice.NetAmount ? saleInvoice.NetAmount : saleInvoice.ReceivedAmount,
                 Source = "SaleInvoice",
                 SourceId = saleInvoice.Id
            });
        }
    }
}
