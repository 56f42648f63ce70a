// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems): UI values are kept, not drawn;
// the pointer reaches the top-most raycast target and its handlers, as Unity's EventSystem does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and the result is always true: the screen centre is taken as world
        /// origin at one unit per pixel, while Unity projects through the camera and returns false
        /// when the point cannot reach the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(ScreenToWorld(screenPoint));
            return true;
        }

        /// <summary>
        /// The camera is ignored here too, with the same centre-origin mapping; Unity projects
        /// through the camera, or returns x and y unchanged when it is null.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x + Screen.width / 2f, worldPoint.y + Screen.height / 2f);
        internal static Vector3 ScreenToWorld(Vector2 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0);
    }

    public static partial class Engine
    {
        static GameObject s_press, s_drag;
        static bool s_dragging;
        static Vector2 s_pressPos;

        /// <summary>The pointer goes down at a screen point (delivered in the next frame).</summary>
        public static void PointerDown(Vector2 screen) => Input.QueuePointer(() => Down(screen));
        /// <summary>The pointer moves while held (a drag once it has moved).</summary>
        public static void PointerMove(Vector2 screen) => Input.QueuePointer(() => Move(screen));
        /// <summary>The pointer goes up (click when it did not drag and is still over what it pressed).</summary>
        public static void PointerUp(Vector2 screen) => Input.QueuePointer(() => Up(screen));

        /// <summary>A click: down in one frame, up in the next.</summary>
        public static void Click(Vector2 screen)
        {
            PointerDown(screen);
            Step();
            PointerUp(screen);
            Step();
        }

        /// <summary>A drag from one point to another over a few frames.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            PointerDown(from);
            Step();
            for (int i = 1; i <= 5; i++)
            {
                PointerMove(from + (to - from) * (i / 5f));
                Step();
            }
            PointerUp(to);
            Step();
        }

        static PointerEventData Data(Vector2 screen, GameObject target) => new PointerEventData(null)
        {
            position = screen,
            pressEventCamera = target?.GetComponentInParent<Canvas>()?.worldCamera,
        };

        static void Down(Vector2 screen)
        {
            GameObject hit = RaycastTop(screen);
            s_pressPos = screen;
            s_dragging = false;
            s_press = Handler<IPointerDownHandler>(hit) ?? Handler<IPointerClickHandler>(hit);
            s_drag = Handler<IDragHandler>(hit);
            Send<IPointerDownHandler>(s_press, h => h.OnPointerDown(Data(screen, hit)));
        }

        static void Move(Vector2 screen)
        {
            // Any move starts the drag, whereas Unity waits until the pointer has passed
            // EventSystem.pixelDragThreshold.
            if (s_drag != null && !s_dragging)
            {
                s_dragging = true;
                Send<IBeginDragHandler>(s_drag, h => h.OnBeginDrag(Data(s_pressPos, s_drag)));
            }
            if (s_dragging) Send<IDragHandler>(s_drag, h => h.OnDrag(Data(screen, s_drag)));
        }

        static void Up(Vector2 screen)
        {
            GameObject hit = RaycastTop(screen);
            GameObject press = s_press, drag = s_drag;
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(Data(screen, press)));
            GameObject clickHandler = Handler<IPointerClickHandler>(hit);
            if (!s_dragging && clickHandler != null && clickHandler == press) Send<IPointerClickHandler>(press, h => h.OnPointerClick(Data(screen, press)));
            if (s_dragging) Send<IEndDragHandler>(drag, h => h.OnEndDrag(Data(screen, drag)));
            s_press = s_drag = null;
            s_dragging = false;
        }

        /// <summary>The first object up the parent chain with an enabled component that handles T.</summary>
        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go?.transform; t != null; t = t.parent)
            {
                if (t.gameObject.components.Any(c => c is T && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled))) return t.gameObject;
            }
            return null;
        }

        static void Send<T>(GameObject go, Action<T> act)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) act(h);
            }
        }

        /// <summary>The top-most raycast target under a screen point, among the canvases with a GraphicRaycaster:
        /// canvas sortingOrder first, then drawing order within a canvas; between canvases of the same order the
        /// earlier raycaster's hit comes first, as in Unity's EventSystem.</summary>
        public static GameObject RaycastTop(Vector2 screen) => RaycastAll(screen).FirstOrDefault()?.gameObject;

        public static List<Graphic> RaycastAll(Vector2 screen)
        {
            Vector3 world = RectTransformUtility.ScreenToWorld(screen);
            var hits = new List<(Graphic g, int order, int canvas, int depth)>();
            foreach (var (g, canvas, depth) in DrawOrder())
            {
                GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
                // RectMask2D clipping and CanvasGroup settings are not checked, so a clipped or
                // blocked graphic is still hit, whereas Unity's raycaster filters both.
                if (!g.raycastTarget || raycaster == null || !raycaster.enabled) continue;
                var c = new Vector3[4];
                g.rectTransform.GetWorldCorners(c);
                if (world.x >= Math.Min(c[0].x, c[2].x) && world.x <= Math.Max(c[0].x, c[2].x) && world.y >= Math.Min(c[0].y, c[2].y) && world.y <= Math.Max(c[0].y, c[2].y))
                {
                    hits.Add((g, canvas.sortingOrder, raycaster.createdOrder, depth));
                }
            }
            return hits.OrderByDescending(h => h.order).ThenBy(h => h.canvas).ThenByDescending(h => h.depth).Select(h => h.g).ToList();
        }

        /// <summary>The graphics that would be drawn, each with its root canvas and its depth in drawing order.</summary>
        public static IEnumerable<(Graphic, Canvas, int)> DrawOrder()
        {
            int depth = 0;
            foreach (GameObject root in AllRoots())
            {
                foreach (Transform t in root.transform.SelfAndDescendants())
                {
                    if (!t.gameObject.activeInHierarchy) continue;
                    foreach (Graphic g in t.gameObject.GetComponents<Graphic>())
                    {
                        if (!g.enabled) continue;
                        Canvas canvas = RootCanvas(g.transform);
                        if (canvas != null) yield return (g, canvas, depth++);
                    }
                }
            }
        }

        internal static Canvas RootCanvas(Transform t)
        {
            Canvas found = null;
            for (; t != null; t = t.parent)
            {
                Canvas c = t.gameObject.GetComponent<Canvas>();
                if (c != null && c.enabled) found = c;
            }
            return found;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour { }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is dropped and only position and the press camera are kept;
        /// Unity's data also carries the press position, delta and button.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => gameObject.GetComponentInParent<Canvas>();
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class Text : MaskableGraphic
    {
        public Font font;
        public string text = "";
        public int fontSize = 14;
        public float lineSpacing = 1;
        public TextAnchor alignment;

        /// <summary>The plain rule for text size: half the font size for a narrow character, the font size for a wide one.</summary>
        public float preferredWidth => TextRule.Width(text, fontSize);
        public float preferredHeight => TextRule.Height(text, fontSize, lineSpacing);
    }

    internal static class TextRule
    {
        public static float Width(string text, float fontSize)
        {
            return (text ?? "").Split('\n').Select(line => line.Sum(ch => ch < 0x2000 ? 0.5f : 1f) * fontSize).DefaultIfEmpty(0).Max();
        }

        public static float Height(string text, float fontSize, float lineSpacing)
        {
            int lines = (text ?? "").Split('\n').Length;
            return fontSize * 1.2f * (1 + (lines - 1) * lineSpacing);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : Behaviour
    {
        public Vector4 padding;
        public Vector2Int softness;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        /// <summary>
        /// No fitting is done: the mode is stored but the rect keeps its size, unlike Unity, which
        /// sizes it to its content.
        /// </summary>
        public FitMode horizontalFit;
    }

    /// <summary>Once a frame, places the active children one under the other from the top of this rect, each by
    /// its own height; this rect's height follows them and its top stays where it is.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Unity's group has padding, spacing and child alignment and leaves its own size to a
        /// ContentSizeFitter; this one uses no padding or spacing and resizes itself.
        /// </summary>
        void Update()
        {
            var rt = (RectTransform)transform;
            RectTransform[] rows = rt.OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToArray();
            float top = rt.localPosition.y + rt.sizeDelta.y / 2, y = rows.Sum(c => c.sizeDelta.y) / 2;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 2 * y);
            rt.localPosition = new Vector3(rt.localPosition.x, top - y, rt.localPosition.z);
            foreach (RectTransform row in rows)
            {
                row.localPosition = new Vector3(row.localPosition.x, y - row.sizeDelta.y / 2, row.localPosition.z);
                y -= row.sizeDelta.y;
            }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
        public ScreenMatchMode screenMatchMode;
    }

    public class GraphicRaycaster : Behaviour
    {
        static int s_created;
        internal readonly int createdOrder = ++s_created;
    }
}
