// Stand-in for the Unity engine's Transform and RectTransform: the parent/child hierarchy with local and
// world position and scale (rotation is kept as a value; no renderer uses it here).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Vector3 localScaleValue = Vector3.one;
        internal Vector3 eulerAnglesValue;

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = parentValue == null ? Vector3.one : parentValue.lossyScale;
                return new Vector3(p.x * localScaleValue.x, p.y * localScaleValue.y, p.z * localScaleValue.z);
            }
        }
        public Vector3 position
        {
            get
            {
                if (parentValue == null) return localPositionValue;
                Vector3 s = parentValue.lossyScale, l = localPositionValue;
                // Parent rotation is not applied here, unlike Unity, where a rotated parent turns
                // the child's offset before adding it.
                return parentValue.position + new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
            set
            {
                if (parentValue == null) { localPositionValue = value; return; }
                Vector3 s = parentValue.lossyScale, d = value - parentValue.position;
                localPositionValue = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 eulerAngles { get => eulerAnglesValue; set => eulerAnglesValue = value; }
        /// <summary>
        /// World and local Euler angles share one field here, and neither is linked to rotation or
        /// localRotation below, unlike Unity, where all four describe one orientation.
        /// </summary>
        public Vector3 localEulerAngles { get => eulerAnglesValue; set => eulerAnglesValue = value; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue) return;
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            EngineLoop.ChangeActivity(gameObject, () =>
            {
                parentValue?.children.Remove(this);
                parentValue = newParent;
                newParent?.children.Add(this);
                if (newParent != null && gameObject.keptOnLoad) gameObject.keptOnLoad = false;
            });
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = parentValue == null ? Vector3.one : parentValue.lossyScale;
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// A root always reports index 0 here and SetSiblingIndex leaves roots unmoved, unlike
        /// Unity, which orders root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentValue) if (t == other) return true;
            return false;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// Unlike Unity, anchoredPosition is the local position's x and y, not an offset measured
        /// from the anchors.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// Size comes from sizeDelta alone here, unlike Unity, where stretched anchors add the
        /// parent's size.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// The element's area in its canvas's units: its anchors and offsets within its parent's area (layout is not
        /// computed, so an element that no anchors or offsets place has none). The canvas spans its sizeDelta.
        /// </summary>
        Rect CanvasArea()
        {
            if (!(parent is RectTransform p)) return new Rect(0, 0, sizeDelta.x, sizeDelta.y);
            Rect a = p.CanvasArea();
            Vector2 min = new Vector2(a.x + anchorMin.x * a.width + offsetMin.x, a.y + anchorMin.y * a.height + offsetMin.y);
            Vector2 max = new Vector2(a.x + anchorMax.x * a.width + offsetMax.x, a.y + anchorMax.y * a.height + offsetMax.y);
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        /// <summary>
        /// The element's area on the screen in pixels: a screen canvas (a root RectTransform) is scaled to the screen's
        /// width, as a canvas scaler does; an element in the world is not laid out here and has none.
        /// </summary>
        internal Rect ScreenArea()
        {
            RectTransform canvas = this;
            while (canvas.parent is RectTransform p) canvas = p;
            if (canvas.parent != null || canvas.sizeDelta.x <= 0) return new Rect(0, 0, 0, 0);
            float scale = Screen.width / canvas.sizeDelta.x;
            Rect a = CanvasArea();
            return new Rect(a.x * scale, a.y * scale, a.width * scale, a.height * scale);
        }
    }
}
