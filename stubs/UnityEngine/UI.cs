// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): the
// components hold their data (text, sprite, value, ...); nothing is drawn. Buttons are pressed
// by the start calling the public method the scene wired to them.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        /// The scene's event system; a blank one is made when the scene holds none.
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    _current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
        }

        /// The object the last press went to; the start sets it when it presses a button.
        public GameObject currentSelectedGameObject { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string _text = "";

        /// Keeps an empty string for null, as Unity's does.
        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable
    {
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Slider : Selectable
    {
        float _value;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }
    }
}
