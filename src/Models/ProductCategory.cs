using System;

namespace LorroTix.Models
{
    public class ProductCategory : LorroTix.SQLLIteDB.Entity.ProductCategory
    {
        private int _parentCategoryId;

        public int parentCategoryId
        {
            get { return _parentCategoryId; }
            set { SetProperty(ref _parentCategoryId, value); }
        }
    }
}
