// Replacement of MvvmCross core (not served by any registry): MvxObservableCollection<T>.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// ObservableCollection with range operations that raise one CollectionChanged each. As in MvvmCross, its events
    /// are raised on the main thread (inline there, queued from other threads), so bound views change only on the UI loop.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>Creates an empty collection.</summary>
        public MvxObservableCollection()
        {
        }

        /// <summary>Creates a collection holding the items.</summary>
        public MvxObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>Appends the items, raising one Add event for all of them.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            var added = (items ?? throw new ArgumentNullException(nameof(items))).ToList();
            if (added.Count == 0)
            {
                return;
            }

            CheckReentrancy();
            var startIndex = Count;
            foreach (var item in added)
            {
                Items.Add(item);
            }

            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }

        /// <summary>Replaces the whole content with the items, raising one Reset event.</summary>
        public void ReplaceWith(IEnumerable<T> items)
        {
            var replacement = (items ?? throw new ArgumentNullException(nameof(items))).ToList();
            CheckReentrancy();
            Items.Clear();
            foreach (var item in replacement)
            {
                Items.Add(item);
            }

            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Replaces <paramref name="oldSize"/> items from <paramref name="firstIndex"/> with the items, raising one Reset event.</summary>
        public void ReplaceRange(IEnumerable<T> items, int firstIndex, int oldSize)
        {
            var replacement = (items ?? throw new ArgumentNullException(nameof(items))).ToList();
            if (firstIndex < 0 || oldSize < 0 || firstIndex + oldSize > Count)
            {
                throw new ArgumentOutOfRangeException(nameof(firstIndex), "The range lies outside the collection");
            }

            CheckReentrancy();
            for (var i = 0; i < oldSize; i++)
            {
                Items.RemoveAt(firstIndex);
            }

            for (var i = 0; i < replacement.Count; i++)
            {
                Items.Insert(firstIndex + i, replacement[i]);
            }

            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Removes <paramref name="count"/> items from <paramref name="start"/>, raising one Remove event.</summary>
        public void RemoveRange(int start, int count)
        {
            if (start < 0 || count < 0 || start + count > Count)
            {
                throw new ArgumentOutOfRangeException(nameof(start), "The range lies outside the collection");
            }

            if (count == 0)
            {
                return;
            }

            CheckReentrancy();
            var removed = Items.Skip(start).Take(count).ToList();
            for (var i = 0; i < count; i++)
            {
                Items.RemoveAt(start);
            }

            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, start));
        }

        /// <summary>Raises CollectionChanged on the main thread.</summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(() => base.OnCollectionChanged(e));
        }

        /// <summary>Raises PropertyChanged on the main thread.</summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(() => base.OnPropertyChanged(e));
        }

        private void RaiseChanged(NotifyCollectionChangedEventArgs args)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(args);
        }
    }
}
