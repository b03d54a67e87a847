using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace LorroTix.Validations
{
    /// <summary>
    /// The validation errors of one model, by property name. Pages bind ValidationErrors[Name],
    /// which gives the messages of that property, empty when it is valid. ValidateProperties
    /// checks the DataAnnotations attributes of the model's public properties.
    /// </summary>
    public class Validator : INotifyPropertyChanged
    {
        private static readonly ReadOnlyCollection<string> NoErrors = new ReadOnlyCollection<string>(new List<string>());

        private readonly object entity;
        private IDictionary<string, ReadOnlyCollection<string>> errors = new Dictionary<string, ReadOnlyCollection<string>>();

        public Validator(object entity)
        {
            this.entity = entity;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool IsValidationEnabled { get; set; } = true;

        public ReadOnlyCollection<string> this[string propertyName]
        {
            get { return errors.TryGetValue(propertyName, out var propertyErrors) ? propertyErrors : NoErrors; }
        }

        /// <summary>
        /// Validates every property that carries validation attributes, except those named in
        /// skipped, and replaces the errors with the outcome. Returns true when none failed.
        /// </summary>
        public bool ValidateProperties(IEnumerable<string> skipped = null)
        {
            if (!IsValidationEnabled)
                return true;

            var skip = new HashSet<string>(skipped ?? Enumerable.Empty<string>());
            var newErrors = new Dictionary<string, ReadOnlyCollection<string>>();

            foreach (var property in entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (skip.Contains(property.Name) || newErrors.ContainsKey(property.Name) || property.GetIndexParameters().Length > 0)
                    continue;

                var attributes = property.GetCustomAttributes<ValidationAttribute>(true).ToList();
                if (attributes.Count == 0)
                    continue;

                var context = new ValidationContext(entity)
                {
                    MemberName = property.Name,
                    DisplayName = property.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? property.Name
                };
                var results = new List<ValidationResult>();
                if (!System.ComponentModel.DataAnnotations.Validator.TryValidateValue(property.GetValue(entity), context, results, attributes))
                    newErrors[property.Name] = results.Select(r => r.ErrorMessage).ToList().AsReadOnly();
            }

            SetAllErrors(newErrors);
            return newErrors.Count == 0;
        }

        public ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors()
        {
            return new ReadOnlyDictionary<string, ReadOnlyCollection<string>>(errors);
        }

        /// <summary>
        /// Replaces all errors and tells the bindings of every property whose errors were or are
        /// now set.
        /// </summary>
        public void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors)
        {
            var changed = errors.Keys.Union(entityErrors.Keys).ToList();
            errors = new Dictionary<string, ReadOnlyCollection<string>>(entityErrors);

            foreach (var propertyName in changed)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[" + propertyName + "]"));
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }
}
