using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LorroTix.Extensions
{
    /// <summary>
    /// ToObservableCollection, as the services and view models call it on lists and queries.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }
    }
}
