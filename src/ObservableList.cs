/*
 * ObservableList hides ListEx's Add, AddRange, Remove and Clear with versions that change the list
 * and then raise CollectionChanged. BindingObservableList listens to that event and to each item's
 * PropertyChanged, and turns both into IBindingList ListChanged events for Windows Forms binding.
 * It raises them on the thread that created it, through that thread's SynchronizationContext.
 * BindingObservableListSource is a BindingSource that hands back that view and the current item as
 * T. The methods are hidden with new rather than overridden, so a call made through a ListEx<T>
 * reference reaches the base method and raises nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// A list that raises CollectionChanged when items are added, removed or cleared through it.
    /// </summary>
    public class ObservableList<T> : ListEx<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public new void Add(T item)
        {
            base.Add(item);
            // The index is Count - 1 after the add, so adding to an empty list reports index 0.
            // Each event carries a single item, which BindingObservableList relies on when it
            // reads NewItems[0].
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, Count - 1));
        }

        /// <summary>
        /// Raises one Add event per item rather than one batch. Three items added to a list of n
        /// give ItemAdded at n, n+1 and n+2, and an empty sequence raises nothing.
        /// </summary>
        public new void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public new bool Remove(T item)
        {
            // Only the first equal item is removed. The index is taken before removal, so the
            // event reports where the item was. A missing item returns false without an event.
            var index = IndexOf(item);
            if (index < 0)
                return false;

            RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public new void Clear()
        {
            base.Clear();
            // A Reset carries no items, so the view cannot unhook the cleared items here. It
            // unhooks each one later, when that item next raises PropertyChanged and is not found.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
    }

    /// <summary>
    /// An IBindingList view over an ObservableList. ListChanged is raised for adds, removes,
    /// resets and each item's PropertyChanged (ItemChanged at the item's position), on the thread
    /// that created the view.
    /// </summary>
    public class BindingObservableList<T> : IBindingList, IEnumerable<T>
    {
        private readonly ObservableList<T> _list;
        /// <summary>
        /// Captured at construction, together with the thread below. The context is null on a
        /// thread that has none, and ListChanged is then raised on whichever thread made the
        /// change.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly Thread _thread = Thread.CurrentThread;

        public BindingObservableList(ObservableList<T> list)
        {
            _list = list;
            _list.CollectionChanged += List_CollectionChanged;
            // Items already in the list are hooked here. Items added later are hooked in
            // List_CollectionChanged.
            foreach (var item in _list)
            {
                Hook(item, true);
            }
        }

        public event ListChangedEventHandler ListChanged;

        public T this[int index]
        {
            get { return _list[index]; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Items that do not implement INotifyPropertyChanged, and null, are skipped. An item added
        /// twice is hooked twice, so each of its property changes raises two ItemChanged events,
        /// and removing one copy unhooks one handler.
        /// </summary>
        private void Hook(object item, bool attach)
        {
            var notifying = item as INotifyPropertyChanged;
            if (notifying == null)
                return;
            if (attach)
                notifying.PropertyChanged += Item_PropertyChanged;
            else
                notifying.PropertyChanged -= Item_PropertyChanged;
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only single-item Add and Remove get positional events. Reset and every other action
            // become a full Reset.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Hook(e.NewItems[0], true);
                    Raise(new ListChangedEventArgs(ListChangedType.ItemAdded, e.NewStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Hook(e.OldItems[0], false);
                    Raise(new ListChangedEventArgs(ListChangedType.ItemDeleted, e.OldStartingIndex));
                    break;
                default:
                    Raise(new ListChangedEventArgs(ListChangedType.Reset, -1));
                    break;
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IndexOf finds the first equal item, so a duplicated item is reported at its first
            // position. An item no longer in the list, for example after Clear, is unhooked and
            // raises nothing.
            var index = _list.IndexOf((T)sender);
            if (index < 0)
            {
                Hook(sender, false);
                return;
            }
            // Null when T has no property of that name, in which case the ItemChanged event
            // carries no descriptor.
            var property = TypeDescriptor.GetProperties(typeof(T))[e.PropertyName];
            Raise(new ListChangedEventArgs(ListChangedType.ItemChanged, index, property));
        }

        private void Raise(ListChangedEventArgs e)
        {
            // Off the creating thread with a context, the event is posted asynchronously and this
            // call returns at once. The index check below then runs against the list as it stands
            // when the post is handled.
            if (_context != null && Thread.CurrentThread != _thread)
            {
                _context.Post(state => Raise(e), null);
                return;
            }
            // A position that no longer exists by the time the event arrives is a reset.
            if (e.NewIndex >= _list.Count)
                e = new ListChangedEventArgs(ListChangedType.Reset, -1);
            // By the check above, removing the last item is itself reported as a Reset: removing
            // index 4 from five items leaves Count 4, and 4 >= 4.
            if (ListChanged != null)
                ListChanged(this, e);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region IBindingList
        object IList.this[int index]
        {
            get { return _list[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Items may be edited through binding, but IsReadOnly is true and every IList change below
        /// throws. Membership changes only through the underlying ObservableList.
        /// </summary>
        public bool AllowEdit { get { return true; } }
        public bool AllowNew { get { return false; } }
        public bool AllowRemove { get { return false; } }
        public bool IsSorted { get { return false; } }
        public ListSortDirection SortDirection { get { return ListSortDirection.Ascending; } }
        public PropertyDescriptor SortProperty { get { return null; } }
        public bool SupportsChangeNotification { get { return true; } }
        public bool SupportsSearching { get { return false; } }
        public bool SupportsSorting { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsReadOnly { get { return true; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return ((ICollection)_list).SyncRoot; } }

        /// <summary>
        /// A value that is not a T, which includes null, gives false or -1 rather than an invalid
        /// cast, even if the list holds a null.
        /// </summary>
        public bool Contains(object value) { return value is T && _list.Contains((T)value); }
        public int IndexOf(object value) { return value is T ? _list.IndexOf((T)value) : -1; }
        public void CopyTo(Array array, int index) { ((ICollection)_list).CopyTo(array, index); }
        /// <summary>
        /// No-ops, since SupportsSearching is false.
        /// </summary>
        public void AddIndex(PropertyDescriptor property) { }
        public void RemoveIndex(PropertyDescriptor property) { }
        public object AddNew() { throw new NotSupportedException(); }
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction) { throw new NotSupportedException(); }
        public int Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }
        public void RemoveSort() { throw new NotSupportedException(); }
        public int Add(object value) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public void Insert(int index, object value) { throw new NotSupportedException(); }
        public void Remove(object value) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        #endregion
    }

    /// <summary>
    /// A BindingSource over a BindingObservableList with typed Current and DataSource.
    /// </summary>
    public class BindingObservableListSource<T> : BindingSource where T : class
    {
        public new T Current
        {
            // Null when there is no current item, for example on an empty list, or when the item
            // is not a T.
            get { return base.Current as T; }
        }

        public new BindingObservableList<T> DataSource
        {
            // Null when DataSource was assigned something else through a BindingSource reference.
            get { return base.DataSource as BindingObservableList<T>; }
            set { base.DataSource = value; }
        }
    }
}
