// Stand-in for Unity's UI (UnityEngine: RectTransform, Canvas, RenderMode, RectTransformUtility;
// UnityEngine.UI: Image, Slider, Toggle) and TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI,
// TMP_Dropdown): plain values, nothing drawn.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>Whether the screen point falls in the rectangle of sizeDelta (scaled) around the
        /// rect's screen position: its position itself on an overlay, projected by the camera otherwise.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 center = rect.position;
            Vector3 scale = rect.lossyScale;
            Vector2 half = new Vector2(rect.sizeDelta.x * scale.x / 2, rect.sizeDelta.y * scale.y / 2);
            if (cam != null)
            {
                Vector3 screen = cam.WorldToScreenPoint(center);
                Vector3 corner = cam.WorldToScreenPoint(center + cam.transform.rotation * new Vector3(half.x, half.y, 0));
                center = screen;
                half = new Vector2(System.Math.Abs(corner.x - screen.x), System.Math.Abs(corner.y - screen.y));
            }
            return System.Math.Abs(screenPoint.x - center.x) <= half.x && System.Math.Abs(screenPoint.y - center.y) <= half.y;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public Material material;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Slider : Behaviour { public float value; }
    public class Toggle : Behaviour { public bool isOn; }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour { public string text; }
    public class TextMeshProUGUI : TMP_Text { }
    public class TMP_Dropdown : UnityEngine.Behaviour { public int value; }
}
