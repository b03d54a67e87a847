using System;

namespace LorroTix.Models
{
    public class MainMenuItemList
    {
        public object Parent { get; set; }
    }
}
