using System;

namespace LorroTix.Models
{
    public class MoneyInHandItem
    {
    }
}
