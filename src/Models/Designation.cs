using System;

namespace LorroTix.Models
{
    public class Designation : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }
    }
}
