using System;

namespace LorroTix.Models
{
    public class Registration : BaseModel
    {
        private string email;

        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }
    }
}
