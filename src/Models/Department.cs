using System;

namespace LorroTix.Models
{
    public class Department : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }
    }
}
