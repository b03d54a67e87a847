/*
 * Sign-in credentials bound to a login form. Both fields carry Required rules, so
 * ValidateProperties fails while either is null, empty or whitespace only.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class AuthenticationRequest : BaseModel
    {
        private string email;

        [Required(ErrorMessage = "Email is required.")]
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private string password;

        [Required(ErrorMessage = "Password is required.")]
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
    }
}
