/*
 * Ties named bindings to UI elements (text labels, input fields, images, buttons, game objects and
 * an icon list), each taking a value of one type. Subclasses fill databindings in
 * PrepareDataBindings and call InitDataBindings once. A view model then pushes values through the
 * UpdateValue overloads. Each overload checks every binding whose name equals the key and uses its
 * getType tag to cast it to the matching subclass and call set. A key that matches no binding, or
 * a binding kind that the overload's switch does not list, changes nothing.
 */
using System.Collections.Generic;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public abstract class DatabindingViewBehavior : MonoBehaviour
{
    /// <summary>
    /// Null until a subclass assigns it; every UpdateValue overload returns without effect while it
    /// is null.
    /// </summary>
    public List<DataBindingBase> databindings;
    protected abstract void PrepareDataBindings();

    /// <summary>
    /// Must run after databindings is filled, because the input bindings connect their events to
    /// the input field only here.
    /// </summary>
    protected void InitDataBindings()
    {
        foreach (var binding in databindings)
        {
            binding.Init();
        }
    }

    [System.Serializable]
    public abstract class DataBindingBase
    {
        /// <summary>
        /// Tag returned by getType, so UpdateValue can choose the subclass to cast to without type
        /// tests. Each concrete binding returns exactly one value, and none of them returns None.
        /// </summary>
        public enum MyEnum
        {
            None,
            StringToText,
            StringToTMPText,
            StringToTMPInput,
            FloatToTMPInput,
            BoolToTMPInputColor,
            BoolToButtonInteractable,
            BoolToGameObjectActive,
            SpriteListToListViewIconsSource,
            SpriteToImage,
        }
        /// <summary>
        /// Matched against the key passed to UpdateValue with string.Equals, which is ordinal and
        /// case-sensitive. Several bindings may share one name, and all of them receive the value
        /// if their kind fits the overload.
        /// </summary>
        public string name;
        public abstract MyEnum getType();
        /// <summary>
        /// Called once per binding from InitDataBindings; most kinds need no setup and leave it
        /// empty.
        /// </summary>
        public abstract void Init();
    }

    [System.Serializable]
    public class DataBindingStringToText: DataBindingBase
    {
        public Text label;
        public void set(string value)
        {
            label.text = value;
        }
        public override MyEnum getType()
        {
            return MyEnum.StringToText;
        }
        public override void Init() { }
    }

    [System.Serializable]
    public class DataBindingStringToTMPText : DataBindingBase
    {
        public TMPro.TextMeshProUGUI label;
        public void set(string value)
        {
            label.text = value;
        }
        public override MyEnum getType()
        {
            return MyEnum.StringToTMPText;
        }
        public override void Init() { }
    }


    [System.Serializable]
    public class DataBindingStringToTMPInput : DataBindingBase
    {
        public TMPro.TMP_InputField input;
        public TMPro.TMP_InputField.OnChangeEvent onValueChanged;
        public TMPro.TMP_InputField.SubmitEvent onEndEdit;
        public override void Init()
        {
            if (input == null) {
                Debug.LogError("Databinding incomplete, TMP_InputField input missing");
            }
            
            // The field's events are replaced by assignment rather than added to, so listeners
            // already on the field are dropped and edits reach only the handlers configured on
            // this binding.
            input.onValueChanged = onValueChanged;
            input.onEndEdit = onEndEdit;
        }
        public void set(string value)
        {
            input.text = value;
        }

        public override MyEnum getType()
        {
            return MyEnum.StringToTMPInput;
        }
    }

    [System.Serializable]
    public class DataBindingFloatToTMPInput : DataBindingBase
    {
        /// <summary>
        /// .NET custom numeric format with optional digits: 3.5f prints "3.5", 12.34567f prints
        /// "12.346", 0.25f prints ".25" and 0f prints an empty string.
        /// </summary>
        public string format = "##.###";
        public TMPro.TMP_InputField input;
        public TMPro.TMP_InputField.OnChangeEvent onValueChanged;
        public TMPro.TMP_InputField.SubmitEvent onEndEdit;
        public override void Init()
        {
            if (input == null)
            {
                Debug.LogError("Databinding incomplete, TMP_InputField input missing");
            }

            input.onValueChanged = onValueChanged;
            input.onEndEdit = onEndEdit;
        }
        public void set(float value)
        {
            // No culture is passed, so the decimal separator follows the current culture.
            input.text = value.ToString(format);
        }
        public override MyEnum getType()
        {
            return MyEnum.FloatToTMPInput;
        }
    }

    [System.Serializable]
    public class DataBindingBoolToTMPInputBackgroundColor : DataBindingBase
    {
        /// <summary>
        /// Colour shown while the bound value is true. The colour for false is not serialized; Init
        /// reads it from the field's Image.
        /// </summary>
        public Color BackgrouundWhenTrue = Color.red;

        private Color BackgrouundWhenFalse;
        public TMPro.TMP_InputField input;
        public override void Init() {
            if (input == null)
            {
                Debug.LogError("Databinding incomplete, TMP_InputField input missing");
            }

            // The Image colour at Init time becomes the colour for false, so Init must run before
            // the first set(true) overwrites it.
            BackgrouundWhenFalse = input.GetComponent<Image>().color;
        }
        public void set(bool value) {
            if (value) {
                input.GetComponent<Image>().color = BackgrouundWhenTrue;
            } else {
                input.GetComponent<Image>().color = BackgrouundWhenFalse;
            }
        }

        public override MyEnum getType()
        {
            return MyEnum.BoolToTMPInputColor;
        }
    }

    [System.Serializable]
    public class DataBindingSpriteToImage : DataBindingBase
    {
        public Image image;
        /// <summary>
        /// Passing null leaves the Image without a sprite.
        /// </summary>
        public void set(Sprite sprite)
        {
            if (image.sprite) { 
                image.sprite = null;
            }
            image.sprite = sprite;
        }
        public override MyEnum getType()
        {
            return MyEnum.SpriteToImage;
        }
        public override void Init() { }
    }

    [System.Serializable]
    public class DataBindingBoolToButtonInteractable : DataBindingBase
    {
        public Button button;
        public void set(bool value)
        {
            button.interactable = value;
        }
        public override MyEnum getType()
        {
            return MyEnum.BoolToButtonInteractable;
        }
        public override void Init() { }
    }

    [System.Serializable]
    public class DataBindingBoolToGameObjectActive : DataBindingBase
    {
        public GameObject gameObject;
        /// <summary>
        /// When set, the object is shown for false and hidden for true.
        /// </summary>
        public bool inverted;
        public void set(bool value)
        {
            gameObject.SetActive(inverted ? !value : value);
        }
        public override MyEnum getType()
        {
            return MyEnum.BoolToGameObjectActive;
        }
        public override void Init() { }
    }

    [System.Serializable]
    public class DataBindingSpriteListToListViewIconsSource : DataBindingBase
    {
        public ListViewIcons listViewIcons;
        /// <summary>
        /// Each entry is cast to Sprite, so the list must hold only sprites; an entry of any other
        /// type throws InvalidCastException.
        /// </summary>
        public void set(List<object> spriteList)
        {
            // An existing DataSource is cleared and reused, and a new one is created only when
            // none exists, so the list view keeps one source object across updates.
            if (listViewIcons.DataSource != null)
            {
                if (listViewIcons.DataSource.Count > 0)
                {
                    listViewIcons.DataSource.Clear();
                }
            } else
            {
                listViewIcons.DataSource = new ObservableList<ListViewIconsItemDescription>();
            }

            for (int i = 0; i < spriteList.Count; i++)
            {
                var item = new ListViewIconsItemDescription();

                item.Icon = (Sprite)spriteList[i];
                item.Name = ((Sprite) spriteList[i]).name;

                listViewIcons.DataSource.Add(item);
            }
        }
        public override MyEnum getType()
        {
            return MyEnum.SpriteListToListViewIconsSource;
        }
        public override void Init() { }
    }

    /// <summary>
    /// Only the three text kinds accept a string. Bindings of other kinds with the same name are
    /// skipped. key.Equals is called on the key, so key must not be null.
    /// </summary>
    public void UpdateValue(string key, string value) { 
        if (databindings == null) { 
            return;
        }
        foreach (DataBindingBase binding in databindings) { 
            if ( key.Equals(binding.name) ){ 
                switch (binding.getType()) { 
                    case DataBindingBase.MyEnum.StringToText:
                        ((DataBindingStringToText)binding).set(value);
                        break;
                    case DataBindingBase.MyEnum.StringToTMPText:
                        ((DataBindingStringToTMPText)binding).set(value);
                        break;
                    case DataBindingBase.MyEnum.StringToTMPInput:
                        ((DataBindingStringToTMPInput)binding).set(value);
                        break;
                }
            }
        }
    }
    public void UpdateValue(string key, int value)
    {
        if (databindings == null)
        {
            return;
        }
        foreach (DataBindingBase binding in databindings)
        {
            if (key.Equals(binding.name))
            {
                switch (binding.getType())
                {
                }
            }
        }
    }
    /// <summary>
    /// Reaches only FloatToTMPInput bindings, which format the number with their own format string.
    /// </summary>
    public void UpdateValue(string key, float value)
    {
        if (databindings == null)
        {
            return;
        }
        foreach (DataBindingBase binding in databindings)
        {
            if (key.Equals(binding.name))
            {
                switch (binding.getType())
                {
                    case DataBindingBase.MyEnum.FloatToTMPInput:
                        ((DataBindingFloatToTMPInput)binding).set(value);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// One bool can drive several kinds at once when bindings of different kinds share the name,
    /// for example a button's interactable state and a caption's visibility.
    /// </summary>
    public void UpdateValue(string key, bool value)
    {
        if (databindings == null)
        {
            return;
        }
        foreach (DataBindingBase binding in databindings)
        {
            if (key.Equals(binding.name))
            {
                switch (binding.getType())
                {
                    case DataBindingBase.MyEnum.BoolToTMPInputColor:
                        ((DataBindingBoolToTMPInputBackgroundColor)binding).set(value);
                        break;
                    case DataBindingBase.MyEnum.BoolToButtonInteractable:
                        ((DataBindingBoolToButtonInteractable)binding).set(value);
                        break;
                    case DataBindingBase.MyEnum.BoolToGameObjectActive:
                        ((DataBindingBoolToGameObjectActive)binding).set(value);
                        break;
                }
            }
        }
    }
    public void UpdateValue(string key, Sprite value)
    {
        if (databindings == null)
        {
            return;
        }
        foreach (DataBindingBase binding in databindings)
        {
            if (key.Equals(binding.name))
            {
                switch (binding.getType())
                {
                    case DataBindingBase.MyEnum.SpriteToImage:
                        ((DataBindingSpriteToImage)binding).set(value);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// The list is handed over as given; only SpriteListToListViewIconsSource bindings read it.
    /// </summary>
    public void UpdateValue(string key, List<object> value)
    {
        if (databindings == null)
        {
            return;
        }
        foreach (DataBindingBase binding in databindings)
        {
            if (key.Equals(binding.name))
            {
                switch (binding.getType())
                {
                    case DataBindingBase.MyEnum.SpriteListToListViewIconsSource:
                        ((DataBindingSpriteListToListViewIconsSource)binding).set(value);
                        break;
                }
            }
        }
    }
}
