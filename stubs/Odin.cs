// Stand-in for Odin Inspector (not the library): the base class and attributes the game uses; the
// attributes keep their arguments. An inspector button is the editor's: the host part calls the method.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }

    public class TitleGroupAttribute : Attribute
    {
        public string Title;
        public TitleGroupAttribute(string title) { Title = title; }
    }

    public class EnumToggleButtonsAttribute : Attribute { }

    public enum ButtonSizes { Small, Medium, Large, Gigantic }

    public class ButtonAttribute : Attribute
    {
        public ButtonSizes ButtonHeight;
        public ButtonAttribute(ButtonSizes size) { ButtonHeight = size; }
    }
}

namespace Sirenix.Serialization
{
    public class OdinSerializeAttribute : Attribute { }
}
