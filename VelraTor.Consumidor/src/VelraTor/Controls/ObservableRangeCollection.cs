/*
 * Adds a batch of items and raises one Add notification for the whole batch instead of one per
 * item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace VelraTor.Controls
{
    /// <summary>
    /// ObservableCollection that adds many items with a single change notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> collection)
        {
            CheckReentrancy();

            var added = collection.ToList();
            if (added.Count == 0)
                return;

            // This is the batch's start index in the event: with 3 items and 2 added, it is 3.
            int startIndex = Count;
            foreach (var item in added)
            {
                // Adding through Items skips the per-item notifications that Add would raise.
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }
    }
}
