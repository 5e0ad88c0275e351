// Stand-in for UIWidgets' ListViewIconsItemDescription: one entry of a ListViewIcons, an icon and a name.
using System;
using UnityEngine;

namespace UIWidgets
{
    [Serializable]
    public class ListViewIconsItemDescription
    {
        public Sprite Icon;
        public string Name;
    }
}
