// Stand-in for UIWidgets' ListViewIconsItemComponent: the object that shows one entry of a ListViewIcons
// (its icon; the player's `show` prints the icon's name); a click selects the entry or, when it is
// selected, deselects it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ListViewIconsItemComponent : UIBehaviour, IPointerClickHandler
    {
        public Image Icon;
        internal ListViewIcons listView;
        internal int index;

        public void SetData(ListViewIconsItemDescription item) { Icon.sprite = item.Icon; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (listView.SelectedIndex == index) listView.Deselect(index);
            else listView.Select(index);
        }
    }
}
