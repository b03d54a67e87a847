using System;

namespace LorroTix.Models
{
    public class IncomeItem
    {
    }
}
