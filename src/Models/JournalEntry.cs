/*
 * Holds one journal entry: a dated, numbered record with an amount, a currency, an optional master
 * group, a status string, reference text and a list of detail lines. Every property is backed by a
 * private field and written through the inherited SetProperty helper. A new property should keep
 * this field-plus-SetProperty shape so it behaves like its neighbours. Each linked object sits
 * beside its integer key (Currency with CurrencyId, MasterGroup with MasterGroupId), and nothing
 * here keeps a pair in step, so code that changes one must also set the other.
 */
using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class JournalEntry : BaseModel
    {
        private decimal amount;

        public decimal Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        private Currency currency;

        public Currency Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private int currencyId;

        /// <summary>
        /// CurrencyId is a plain int, so it reads 0 until assigned, while MasterGroupId below is
        /// nullable and can stay null for an entry with no master group.
        /// </summary>
        public int CurrencyId
        {
            get { return currencyId; }
            set { SetProperty(ref currencyId, value); }
        }

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private List<JournalEntryDetail> journalEntryDetails;

        /// <summary>
        /// The detail list is not initialised and starts null. Callers must assign a list before
        /// adding lines to it.
        /// </summary>
        public List<JournalEntryDetail> JournalEntryDetails
        {
            get { return journalEntryDetails; }
            set { SetProperty(ref journalEntryDetails, value); }
        }

        private MasterGroup masterGroup;

        public MasterGroup MasterGroup
        {
            get { return masterGroup; }
            set { SetProperty(ref masterGroup, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private string number;

        public string Number
        {
            get { return number; }
            set { SetProperty(ref number, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        private string status;

        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }
    }
}
