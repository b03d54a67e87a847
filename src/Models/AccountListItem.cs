/*
 * Tree node for account lists: an account, its child nodes and a decimal value.
 */
using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class AccountListItem
    {
        public Account Account { get; set; }

        public IList<AccountListItem> Children { get; set; }

        public decimal Value { get; set; }
    }
}
