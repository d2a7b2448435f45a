// Stand-in for Odin Inspector (not the library): the base class and attributes the game uses. An
// inspector button is the editor's: the host part calls the method.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }

    public class TitleGroupAttribute : Attribute
    {
        public TitleGroupAttribute(string title) { }
    }

    public class EnumToggleButtonsAttribute : Attribute { }

    public enum ButtonSizes { Medium }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(ButtonSizes size) { }
    }
}

namespace Sirenix.Serialization
{
    public class OdinSerializeAttribute : Attribute { }
}
