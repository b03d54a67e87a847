/*
 * Holds sign-up input as a bindable model with email, full name, password and phone number, each
 * written through SetProperty from BaseModel. All four carry Required. For strings,
 * RequiredAttribute by default fails on null, empty or whitespace-only values, and no format is
 * checked here.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class Registration : BaseModel
    {
        private string email;

        [Required(ErrorMessage = "Email is required.")]
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private string fullName;

        [Required(ErrorMessage = "Full name is required.")]
        public string FullName
        {
            get { return fullName; }
            set { SetProperty(ref fullName, value); }
        }

        private string password;

        [Required(ErrorMessage = "Password is required.")]
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        private string phoneNumber;

        [Required(ErrorMessage = "Phone number is required.")]
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { SetProperty(ref phoneNumber, value); }
        }
    }
}
