/*
 * Bindable form holding one email address. Required rejects null, empty or whitespace input, but
 * nothing checks the address format.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class ForgotPaswordModel : BaseModel
    {
        private string email;

        [Required(ErrorMessage = "Email is required.")]
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }
    }
}
