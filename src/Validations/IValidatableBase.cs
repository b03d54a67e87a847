/*
 * Declares a validation contract for an entity: an on/off switch, a Validator error store, a
 * change event, bulk read and write of per-property errors, and a validate-all call returning a
 * bool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace LorroTix.Validations
{
    public interface IValidatableBase
    {
        Boolean IsValidationEnabled { get; set; }

        Validator ValidationErrors { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors();

        bool ValidateProperties();

        void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors);
    }
}
