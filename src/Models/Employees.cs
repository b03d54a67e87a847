/*
 * Bindable employee record in which every property writes its backing field by passing it by ref
 * to BaseModel's SetProperty. Country and Currency each appear as an object plus an id, while
 * Department and Designation also carry a separate name string. No code here keeps these in step,
 * so callers must set all of them together. Only Name carries validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class Employees : BaseModel
    {
        /// <summary>
        /// Stored exactly as entered, with no format check.
        /// </summary>
        private string cnic;

        public string CNIC
        {
            get { return cnic; }
            set { SetProperty(ref cnic, value); }
        }

        private Country country;

        public Country Country
        {
            get { return country; }
            set { SetProperty(ref country, value); }
        }

        private int countryId;

        /// <summary>
        /// CountryId has no range check, so an unset value of 0 still passes validation.
        /// </summary>
        public int CountryId
        {
            get { return countryId; }
            set { SetProperty(ref countryId, value); }
        }

        private Currency currency;

        public Currency Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private int currencyId;

        public int CurrencyId
        {
            get { return currencyId; }
            set { SetProperty(ref currencyId, value); }
        }

        /// <summary>
        /// Keeps the DateTime default of DateTime.MinValue until a caller sets a date, because the
        /// type is not nullable and cannot mark an unknown birth date.
        /// </summary>
        private DateTime dateOfBirth;

        public DateTime DateOfBirth
        {
            get { return dateOfBirth; }
            set { SetProperty(ref dateOfBirth, value); }
        }

        private Department department;

        public Department Department
        {
            get { return department; }
            set { SetProperty(ref department, value); }
        }

        private int departmentId;

        public int DepartmentId
        {
            get { return departmentId; }
            set { SetProperty(ref departmentId, value); }
        }

        private string departmentName;

        /// <summary>
        /// Kept apart from Department.Name, so changing Department does not update it.
        /// </summary>
        public string DepartmentName
        {
            get { return departmentName; }
            set { SetProperty(ref departmentName, value); }
        }

        private Designation designation;

        public Designation Designation
        {
            get { return designation; }
            set { SetProperty(ref designation, value); }
        }

        private int designationId;

        public int DesignationId
        {
            get { return designationId; }
            set { SetProperty(ref designationId, value); }
        }

        private string designationName;

        public string DesignationName
        {
            get { return designationName; }
            set { SetProperty(ref designationName, value); }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string name;

        /// <summary>
        /// A null, empty or whitespace-only Name fails with this message under DataAnnotations
        /// validation. No other field is checked, so Email and Phone accept any text.
        /// </summary>
        [Required(ErrorMessage = "Name is required.")]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string phone;

        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string zip;

        public string Zip
        {
            get { return zip; }
            set { SetProperty(ref zip, value); }
        }
    }
}
