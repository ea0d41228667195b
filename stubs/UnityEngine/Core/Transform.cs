// Stand-in for the Unity engine (UnityEngine): Transform (the parent/child hierarchy, sibling order, local and
// world position; world = parent's position + parent's scale applied to the local position; rotation is kept
// as a value but does not turn children) and RectTransform (its layout values are held, nothing is laid out).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return (object)m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            // Unlike Unity, which also turns a child's position by its parents' rotations, this
            // stub builds the world position from the parents' positions and scales only, so a
            // rotated parent leaves its children where they would be unrotated.
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.ToWorld(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.ToLocal(value); }
        }

        Vector3 ToWorld(Vector3 p)
        {
            Vector3 w = m_LocalPosition + Mul(m_LocalScale, p);
            return (object)m_Parent == null ? w : m_Parent.ToWorld(w);
        }

        Vector3 ToLocal(Vector3 w)
        {
            Vector3 l = ((object)m_Parent == null ? w : m_Parent.ToLocal(w)) - m_LocalPosition;
            return new Vector3(Div(l.x, m_LocalScale.x), Div(l.y, m_LocalScale.y), Div(l.z, m_LocalScale.z));
        }

        Vector3 LossyScale()
        {
            return (object)m_Parent == null ? m_LocalScale : Mul(m_LocalScale, m_Parent.LossyScale());
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Translate(float x, float y, float z)
        {
            // The offset is added along the world axes here, while Unity's Translate(x, y, z)
            // defaults to Space.Self and moves along the object's own rotated axes.
            position = position + new Vector3(x, y, z);
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        // Index based over the live child list, as the engine's own enumerator.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
                yield return m_Children[i];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.gameObject.m_Name == part)
                    {
                        next = c;
                        break;
                    }
                if ((object)next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            return (object)m_Parent != null ? m_Parent.m_Children.IndexOf(this) : gameObject.m_Scene != null ? gameObject.m_Scene.roots.IndexOf(gameObject) : 0;
        }

        public void SetAsLastSibling()
        {
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Add(this);
            }
            else if (gameObject.m_Scene != null)
            {
                gameObject.m_Scene.roots.Remove(gameObject);
                gameObject.m_Scene.roots.Add(gameObject);
            }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == m_Parent)
                return;
            for (Transform t = p; (object)t != null; t = t.m_Parent)
                if (t == this)
                {
                    Debug.LogError("Cannot make '" + name + "' a child of itself or of its own children.");
                    return;
                }
            GameObject go = gameObject;
            bool was = go.Live;
            Vector3 world = position, scale = LossyScale();
            SceneData scene = root.gameObject.m_Scene;
            Unlink();
            Link(p, scene);
            if (worldPositionStays)
            {
                position = world;
                if ((object)p != null)
                {
                    Vector3 ps = p.LossyScale();
                    m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                }
                else
                    m_LocalScale = scale;
            }
            bool now = go.Live;
            if (was && !now)
                EngineHost.Deactivate(go);
            else if (now && !was)
                EngineHost.Activate(go);
        }

        internal void Unlink()
        {
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
            else if (gameObject.m_Scene != null)
            {
                gameObject.m_Scene.roots.Remove(gameObject);
                gameObject.m_Scene = null;
            }
        }

        internal void Link(Transform p, SceneData scene)
        {
            if ((object)p != null)
            {
                m_Parent = p;
                p.m_Children.Add(this);
            }
            else if (scene != null)
            {
                gameObject.m_Scene = scene;
                scene.roots.Add(gameObject);
            }
        }

        internal virtual void CopyFrom(Transform s)
        {
            m_LocalPosition = s.m_LocalPosition;
            m_LocalRotation = s.m_LocalRotation;
            m_LocalScale = s.m_LocalScale;
        }

        internal RectTransform MakeRect()
        {
            RectTransform r = this as RectTransform;
            if ((object)r != null)
                return r;
            r = new RectTransform();
            r.m_GameObject = m_GameObject;
            r.CopyFrom(this);
            r.m_Parent = m_Parent;
            if ((object)m_Parent != null)
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = r;
            foreach (Transform c in m_Children)
            {
                c.m_Parent = r;
                r.m_Children.Add(c);
            }
            m_Children.Clear();
            m_Parent = null;
            m_GameObject.m_Components[0] = r;
            m_Destroyed = true;
            return r;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        // Held as the local position's x and y (anchors are not laid out).
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            RectTransform r = s as RectTransform;
            if ((object)r == null)
                return;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_Pivot = r.m_Pivot;
            m_SizeDelta = r.m_SizeDelta;
        }
    }
}
