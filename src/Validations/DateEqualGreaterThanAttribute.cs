using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Validations
{
    /// <summary>
    /// A date that must not be earlier than the date in the named property of the same model.
    /// Either date being null passes; Required covers missing dates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DateEqualGreaterThanAttribute : ValidationAttribute
    {
        private readonly string otherProperty;

        public DateEqualGreaterThanAttribute(string otherProperty)
            : base("{0} must be on or after {1}.")
        {
            this.otherProperty = otherProperty;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var other = validationContext.ObjectType.GetProperty(otherProperty)?.GetValue(validationContext.ObjectInstance);

            if (value is DateTime date && other is DateTime otherDate && date < otherDate)
                return new ValidationResult(string.Format(ErrorMessageString, validationContext.DisplayName, otherProperty),
                    new[] { validationContext.MemberName });

            return ValidationResult.Success;
        }
    }
}
