// Stand-in for UIWidgets' ObservableList: a list that raises OnChange when items are added, set,
// removed or cleared.
using System;
using System.Collections.ObjectModel;

namespace UIWidgets
{
    public class ObservableList<T> : Collection<T>
    {
        public event Action OnChange;

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); OnChange?.Invoke(); }

        protected override void SetItem(int index, T item) { base.SetItem(index, item); OnChange?.Invoke(); }

        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChange?.Invoke(); }

        protected override void ClearItems() { base.ClearItems(); OnChange?.Invoke(); }
    }
}
