// Stand-in for UnityEngine.UI's auto layout: LayoutGroup, HorizontalOrVerticalLayoutGroup,
// HorizontalLayoutGroup, VerticalLayoutGroup, ContentSizeFitter, LayoutElement and
// LayoutRebuilder. Layout runs when called (Unity also runs it before drawing, which is not done
// here).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// An object's preferred size on an axis (0 horizontal, 1 vertical), plainly as Unity's
    /// LayoutUtility works it out: an enabled LayoutElement's preferred size where it sets one,
    /// else the largest of its enabled layout group, Text and Image.
    /// </summary>
    internal static class LayoutSize
    {
        internal static float Get(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        internal static Vector2 With(Vector2 v, int axis, float value)
        {
            return axis == 0 ? new Vector2(value, v.y) : new Vector2(v.x, value);
        }

        internal static float Preferred(RectTransform rect, int axis)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element != null && element.isActiveAndEnabled)
            {
                float set = axis == 0 ? element.preferredWidth : element.preferredHeight;
                if (set >= 0f)
                {
                    return set;
                }
            }
            float size = 0f;
            foreach (UIBehaviour behaviour in rect.GetComponents<UIBehaviour>())
            {
                if (!behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                LayoutGroup group = behaviour as LayoutGroup;
                Text text = behaviour as Text;
                Image image = behaviour as Image;
                if (group != null)
                {
                    size = Mathf.Max(size, axis == 0 ? group.preferredWidth : group.preferredHeight);
                }
                else if (text != null)
                {
                    size = Mathf.Max(size, axis == 0 ? text.preferredWidth : text.preferredHeight);
                }
                else if (image != null)
                {
                    size = Mathf.Max(size, axis == 0 ? image.preferredWidth : image.preferredHeight);
                }
            }
            return size;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>
        /// Below zero: not set.
        /// </summary>
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }

        public virtual float preferredWidth
        {
            get { return 0f; }
        }

        public virtual float preferredHeight
        {
            get { return 0f; }
        }

        /// <summary>
        /// The children that take part: the active ones, in hierarchy order.
        /// </summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> children = new List<RectTransform>();
                foreach (Transform child in transform)
                {
                    if (child.gameObject.activeInHierarchy)
                    {
                        children.Add((RectTransform)child);
                    }
                }
                return children;
            }
        }

        /// <summary>
        /// Sizes are worked out when asked for, so there is nothing to gather first.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        /// <summary>
        /// Where spare room goes on the axis: 0 before the children, 0.5 around, 1 after.
        /// </summary>
        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;
        }

        /// <summary>
        /// Places a child at pos from the rect's top left along the axis, with the given size
        /// where the group sets it; the child is anchored at the top left, as Unity does.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size, bool setSize)
        {
            child.anchorMin = Vector2.up;
            child.anchorMax = Vector2.up;
            if (setSize)
            {
                child.sizeDelta = LayoutSize.With(child.sizeDelta, axis, size);
            }
            Rect parentRect = ((RectTransform)transform).rect;
            float pivot = LayoutSize.Get(child.pivot, axis);
            float position = axis == 0 ? parentRect.xMin + pos + size * pivot : parentRect.yMax - pos - size * (1f - pivot);
            child.anchoredPosition = LayoutSize.With(child.anchoredPosition, axis, position);
        }
    }

    /// <summary>
    /// Lays the children out one after the other with spacing between them. Where the group
    /// controls a child's size the child gets its preferred size; forced to expand, the children
    /// share the spare room along the axis and fill it across. The row is placed by
    /// childAlignment.
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;

        private bool ControlSize(int axis)
        {
            return axis == 0 ? childControlWidth : childControlHeight;
        }

        private bool ForceExpand(int axis)
        {
            return axis == 0 ? childForceExpandWidth : childForceExpandHeight;
        }

        private float ChildSize(RectTransform child, int axis)
        {
            return ControlSize(axis) ? LayoutSize.Preferred(child, axis) : LayoutSize.Get(child.sizeDelta, axis);
        }

        /// <summary>
        /// Along the layout axis the children's sizes and the spacing; across it the largest.
        /// </summary>
        protected float PreferredAlongAxis(int axis, bool isVertical)
        {
            List<RectTransform> children = rectChildren;
            bool along = isVertical == (axis == 1);
            float total = 0f;
            foreach (RectTransform child in children)
            {
                float size = ChildSize(child, axis);
                total = along ? total + size : Mathf.Max(total, size);
            }
            if (along && children.Count > 1)
            {
                total += spacing * (children.Count - 1);
            }
            return total;
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float available = LayoutSize.Get(((RectTransform)transform).rect.size, axis);
            float alignment = GetAlignmentOnAxis(axis);
            bool control = ControlSize(axis);
            bool expand = ForceExpand(axis);
            List<RectTransform> children = rectChildren;
            if (isVertical != (axis == 1))
            {
                foreach (RectTransform child in children)
                {
                    float size = ChildSize(child, axis);
                    float cell = control ? (expand ? available : Mathf.Min(available, size)) : (expand ? Mathf.Max(available, size) : size);
                    float start = (available - cell) * alignment;
                    if (control)
                    {
                        SetChildAlongAxis(child, axis, start, cell, true);
                    }
                    else
                    {
                        SetChildAlongAxis(child, axis, start + (cell - size) * alignment, size, false);
                    }
                }
                return;
            }
            float total = PreferredAlongAxis(axis, isVertical);
            float extra = 0f;
            float pos = (available - total) * alignment;
            if (expand && children.Count > 0 && available > total)
            {
                extra = (available - total) / children.Count;
                pos = 0f;
            }
            foreach (RectTransform child in children)
            {
                float size = ChildSize(child, axis);
                float cell = size + extra;
                if (control)
                {
                    SetChildAlongAxis(child, axis, pos, cell, true);
                }
                else
                {
                    SetChildAlongAxis(child, axis, pos + (cell - size) * alignment, size, false);
                }
                pos += cell + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredWidth
        {
            get { return PreferredAlongAxis(0, false); }
        }

        public override float preferredHeight
        {
            get { return PreferredAlongAxis(1, false); }
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredWidth
        {
            get { return PreferredAlongAxis(0, true); }
        }

        public override float preferredHeight
        {
            get { return PreferredAlongAxis(1, true); }
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }
    }

    /// <summary>
    /// Sizes its own rect to its preferred size on the axes set to PreferredSize.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            PreferredSize = 2
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        public virtual void SetLayoutHorizontal()
        {
            HandleSelfFittingAlongAxis(0);
        }

        public virtual void SetLayoutVertical()
        {
            HandleSelfFittingAlongAxis(1);
        }

        private void HandleSelfFittingAlongAxis(int axis)
        {
            if ((axis == 0 ? horizontalFit : verticalFit) != FitMode.PreferredSize)
            {
                return;
            }
            RectTransform rect = (RectTransform)transform;
            float grow = LayoutSize.Preferred(rect, axis) - LayoutSize.Get(rect.rect.size, axis);
            rect.sizeDelta = LayoutSize.With(rect.sizeDelta, axis, LayoutSize.Get(rect.sizeDelta, axis) + grow);
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Lays out the root and everything active below it now: horizontally, then vertically,
        /// each fitter and group before its children.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Rebuild(layoutRoot, 0);
            Rebuild(layoutRoot, 1);
        }

        private static void Rebuild(RectTransform rect, int axis)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (ContentSizeFitter fitter in rect.GetComponents<ContentSizeFitter>())
            {
                if (fitter.isActiveAndEnabled)
                {
                    if (axis == 0)
                    {
                        fitter.SetLayoutHorizontal();
                    }
                    else
                    {
                        fitter.SetLayoutVertical();
                    }
                }
            }
            foreach (LayoutGroup group in rect.GetComponents<LayoutGroup>())
            {
                if (group.isActiveAndEnabled)
                {
                    if (axis == 0)
                    {
                        group.SetLayoutHorizontal();
                    }
                    else
                    {
                        group.SetLayoutVertical();
                    }
                }
            }
            foreach (Transform child in rect)
            {
                Rebuild((RectTransform)child, axis);
            }
        }
    }
}
