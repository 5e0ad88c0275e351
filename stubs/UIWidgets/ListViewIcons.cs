// Stand-in for UIWidgets' ListViewIcons: a list of icons with names from DataSource, one child object
// "Item" per entry, in order (kept in step with the list's changes); one entry at a time is selected,
// and OnSelect/OnDeselect tell its index.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ListViewIcons : UIBehaviour
    {
        /// <summary>
        /// The events carry only the index here; UIWidgets' list events also pass the item
        /// component.
        /// </summary>
        [Serializable] public class ListViewEvent : UnityEvent<int> { }

        public ListViewEvent OnSelect = new ListViewEvent();
        public ListViewEvent OnDeselect = new ListViewEvent();

        ObservableList<ListViewIconsItemDescription> dataSource;
        readonly List<ListViewIconsItemComponent> items = new List<ListViewIconsItemComponent>();

        public int SelectedIndex { get; private set; } = -1;

        public ObservableList<ListViewIconsItemDescription> DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource != null) dataSource.OnChange -= UpdateView;
                dataSource = value;
                if (dataSource != null) dataSource.OnChange += UpdateView;
                UpdateView();
            }
        }

        public void Select(int index)
        {
            if (SelectedIndex >= 0) Deselect(SelectedIndex);
            // Any index is taken without a range check, where UIWidgets throws
            // IndexOutOfRangeException for one outside the list.
            SelectedIndex = index;
            OnSelect.Invoke(index);
        }

        public void Deselect(int index)
        {
            if (index != SelectedIndex) return;
            SelectedIndex = -1;
            OnDeselect.Invoke(index);
        }

        void UpdateView()
        {
            int count = dataSource == null ? 0 : dataSource.Count;
            if (SelectedIndex >= count) SelectedIndex = -1;
            while (items.Count < count)
            {
                var go = new GameObject("Item");
                go.transform.SetParent(transform, false);
                ListViewIconsItemComponent item = go.AddComponent<ListViewIconsItemComponent>();
                item.Icon = go.AddComponent<Image>();
                item.listView = this;
                item.index = items.Count;
                items.Add(item);
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].gameObject.SetActive(i < count);
                if (i < count) items[i].SetData(dataSource[i]);
            }
        }
    }
}
