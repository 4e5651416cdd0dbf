// Stand-in of the Unity engine, written for this project from what src/ calls; not Unity's code.
// UI components without rendering; the host clicks, slides and sends pointer events.
using System;

namespace UnityEngine.UI {

    public class Graphic : Behaviour {
        public Color color = Color.white;
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Image : Graphic {
        public Sprite sprite, overrideSprite;
    }

    public struct ColorBlock {
        public Color normalColor, highlightedColor;
    }

    public class Button : Behaviour {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
        public Action onClick;
    }

    // Listeners are called when the value changes.
    public class Slider : Behaviour {
        float current;
        public Action<float> onValueChanged;

        public float value {
            get => current;
            set {
                if (current != value) {
                    current = value;
                    onValueChanged?.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems {

    public class PointerEventData { }

    public interface IPointerEnterHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler {
        void OnPointerExit(PointerEventData eventData);
    }
}
