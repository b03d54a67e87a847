// Stand-in for Xamarin.Forms.Extended.InfiniteScrolling: InfiniteScrollCollection<T>, an
// ObservableCollection<T> with AddRange, the only member the view models call beyond the
// collection's own (they page with their own LoadMoreItems commands).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Xamarin.Forms.Extended
{
    public class InfiniteScrollCollection<T> : ObservableCollection<T>
    {
        /// <summary>Adds the items and raises one Reset change; a null list adds nothing.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                return;
            CheckReentrancy();
            foreach (var item in items)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
