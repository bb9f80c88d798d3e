// Stand-in for Unity's UI (UnityEngine.UI): no renderer, the controls keep what is set.
namespace UnityEngine.UI
{
    public class Image : Behaviour { public Color color = Color.white; public Sprite sprite; }
    public class Text : Behaviour { public string text = ""; }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Image targetGraphic;
        public Image image { get { return targetGraphic; } }
    }

    public class Slider : Behaviour
    {
        float _value;
        public float value { get { return _value; } set { _value = Mathf.Clamp(value, 0, 1); } }
    }

    public class InputField : Behaviour { public string text = ""; }
}
