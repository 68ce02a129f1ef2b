using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace AutoScale.Business.Common
{
    /// <summary>
    /// 列表变更参数: the item inserted into or deleted from a PList.
    /// </summary>
    public class NListEventArgs<T> : EventArgs
    {
        public T Item { get; private set; }

        public NListEventArgs(T item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// 带通知的列表: raises OnInsert after Add and OnDelete after a successful Remove.
    /// </summary>
    public class PList<T> : List<T>
    {
        public event EventHandler<NListEventArgs<T>> OnInsert;
        public event EventHandler<NListEventArgs<T>> OnDelete;

        public new void Add(T item)
        {
            base.Add(item);
            if (OnInsert != null)
                OnInsert(this, new NListEventArgs<T>(item));
        }

        public new bool Remove(T item)
        {
            bool removed = base.Remove(item);
            if (removed && OnDelete != null)
                OnDelete(this, new NListEventArgs<T>(item));
            return removed;
        }
    }

    /// <summary>
    /// 跨线程集合: an ObservableCollection whose change events are raised on the thread that
    /// created it, so worker threads can fill a list the screen is bound to.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> list)
            : base(list)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_context == null || SynchronizationContext.Current == _context)
                base.OnCollectionChanged(e);
            else
                _context.Send(_ => base.OnCollectionChanged(e), null);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_context == null || SynchronizationContext.Current == _context)
                base.OnPropertyChanged(e);
            else
                _context.Send(_ => base.OnPropertyChanged(e), null);
        }
    }
}
