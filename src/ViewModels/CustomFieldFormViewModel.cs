/*
 * Empty view model class; the custom-field list uses it as the sender type of its messages.
 */
using System.Data.SqlTypes;

namespace LorroTix.ViewModels
{
    public class CustomFieldFormViewModel
    {
        #region Constructors

        #endregion
    }
}
