using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using LorroTix.Validations;
using Newtonsoft.Json;

namespace LorroTix.Models
{
    /// <summary>
    /// Base of the app's models: change notification through SetProperty, the currency the
    /// CurrencyConverter shows, and validation of the DataAnnotations attributes through
    /// ValidateProperties, with the errors in ValidationErrors for the pages to bind. Entities that
    /// forms validate derive from it too, so its own members are no SQLite columns.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged, IValidatableBase
    {
        private Validator validationErrors;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add { ValidationErrors.ErrorsChanged += value; }
            remove { ValidationErrors.ErrorsChanged -= value; }
        }

        private string currencyCode;

        [SQLite.Ignore]
        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
        }

        private string currencySymbol;

        [SQLite.Ignore]
        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { SetProperty(ref currencySymbol, value); }
        }

        [JsonIgnore, SQLite.Ignore]
        public bool IsValidationEnabled
        {
            get { return ValidationErrors.IsValidationEnabled; }
            set { ValidationErrors.IsValidationEnabled = value; }
        }

        [JsonIgnore, SQLite.Ignore]
        public Validator ValidationErrors
        {
            get { return validationErrors ?? (validationErrors = new Validator(this)); }
        }

        public ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors()
        {
            return ValidationErrors.GetAllErrors();
        }

        public void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors)
        {
            ValidationErrors.SetAllErrors(entityErrors);
        }

        public bool ValidateProperties()
        {
            return ValidationErrors.ValidateProperties();
        }

        /// <summary>
        /// Validates every property except the ones given, for example
        /// ValidateProperties&lt;PurchaseOrder&gt;(p =&gt; p.ExchangeRate) when no rate is needed.
        /// </summary>
        public bool ValidateProperties<T>(params Expression<Func<T, object>>[] skipped)
        {
            return ValidationErrors.ValidateProperties(skipped.Select(GetPropertyName));
        }

        private static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// Equal values raise no notification and return false.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// ValidateProperties(a =&gt; a.ExchangeRate) on a model, T taken from the model itself, as
    /// the view models call it.
    /// </summary>
    public static class BaseModelExtensions
    {
        public static bool ValidateProperties<T>(this T model, params Expression<Func<T, object>>[] skipped) where T : BaseModel
        {
            return model.ValidateProperties<T>(skipped);
        }
    }
}
