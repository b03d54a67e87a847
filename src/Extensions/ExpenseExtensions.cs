/*
 * Copies an expense's header and lines into another expense as a new draft. The date is reset to
 * today and the status to Draft. Each line and each of its taxes becomes a new object in fresh
 * lists. No key or number of the target is set here, so those keep whatever the target already
 * held.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class ExpenseExtensions
    {
        /// <summary>
        /// Copies an expense as a draft dated today. Header totals and line amounts are copied as
        /// stored, and the attachments stay with the source.
        /// </summary>
        public static void Populate(this Expense expense, Expense source)
        {
            expense.AccountId = source.AccountId;
            expense.Account = source.Account;
            expense.ContactId = source.ContactId;
            expense.Contact = source.Contact;
            expense.CurrencyId = source.CurrencyId;
            expense.Currency = source.Currency;
            expense.ExchangeRate = source.ExchangeRate;
            // Only the date part is kept, so a copy made at 15:30 is dated today at 00:00.
            expense.Date = DateTime.Now.Date;
            // The totals are taken from the source rather than summed again from the lines, so
            // they agree with the lines only while those are copied unchanged.
            expense.GrossAmount = source.GrossAmount;
            expense.TaxAmount = source.TaxAmount;
            expense.NetAmount = source.NetAmount;
            expense.NetInForgienCurrency = source.NetInForgienCurrency;
            expense.MasterGroupId = source.MasterGroupId;
            expense.MasterGroup = source.MasterGroup;
            // Draft (0) is below Pending (10), so the copy counts as unsaved.
            expense.Status = ExpenseStatus.Draft;
            // Any existing expense lines are replaced.
            expense.ExpenseDetails = new ObservableCollection<ExpenseDetail>();

            foreach (var sourceDetail in source.ExpenseDetails)
            {
                // A new line object per source line, so the copy's list does not hold the source's
                // line objects.
                var detail = new ExpenseDetail
                {
                    AccountId = sourceDetail.AccountId,
                    Account = sourceDetail.Account,
                    GrossAmount = sourceDetail.GrossAmount,
                    TaxAmount = sourceDetail.TaxAmount,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailAGroup = sourceDetail.DetailAGroup,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    DetailBGroup = sourceDetail.DetailBGroup
                };
                // Each line gets its own tax list, keeping every tax's rate, amount, AppliedOn and
                // Sort, so compound taxes keep their order after the taxes before them.
                detail.Taxes = new ObservableCollection<ExpenseDetailTax>();
                foreach (var sourceDetailTax in sourceDetail.Taxes)
                {
                    detail.Taxes.Add(new ExpenseDetailTax
                    {
                        TaxId = sourceDetailTax.TaxId,
                        Tax = sourceDetailTax.Tax,
                        TaxRate = sourceDetailTax.TaxRate,
                        TaxAmount = sourceDetailTax.TaxAmount,
                        AppliedOn = sourceDetailTax.AppliedOn,
                        Sort = sourceDetailTax.Sort
                    });
                }
                expense.ExpenseDetails.Add(detail);
            }
        }
    }
}
