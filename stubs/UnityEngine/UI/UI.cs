// Stand-in for UnityEngine.UI (uGUI): the controls' state and events; the host clicks Buttons, nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition;
    }

    public static class RectTransformUtility
    {
        /// <summary>The rect is centred on the transform's world position, which for UI is in screen pixels.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 centre = rect.position;
            var size = rect.sizeDelta;
            return Mathf.Abs(screenPoint.x - centre.x) * 2 <= size.x && Mathf.Abs(screenPoint.y - centre.y) * 2 <= size.y;
        }
    }
}
