// Stand-in for UnityEngine.Transform and RectTransform (CoreModule): the hierarchy with local and world placement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform? _parent;
        internal List<Transform> _children = new();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        protected internal Transform() { }

        public bool hasChanged { get; set; }

        // ---- Hierarchy ----

        public Transform? parent
        {
            get => _parent;
            set => SetParent(value, true);
        }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }
        public int GetSiblingIndex() => _parent == null ? RootSiblings().IndexOf(this) : _parent._children.IndexOf(this);
        private List<Transform> RootSiblings() => GameObject._all.Where(g => g.transform._parent == null).Select(g => g.transform).ToList();
        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is in this stub, unlike Unity, which moves a root
            // object to the given place among the scene's root objects. SetAsFirstSibling and
            // SetAsLastSibling share this gap.
            if (_parent == null) return;
            List<Transform> list = _parent._children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() { if (_parent != null) SetSiblingIndex(_parent._children.Count); }
        public bool IsChildOf(Transform parent)
        {
            for (Transform? t = this; t != null; t = t._parent) if (t == parent) return true;
            return false;
        }
        public void DetachChildren() { foreach (Transform c in _children.ToArray()) c.SetParent(null, true); }

        public void SetParent(Transform? p) => SetParent(p, true);
        public void SetParent(Transform? p, bool worldPositionStays)
        {
            if (p == _parent) return;
            if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform to its own child.");
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var before = gameObject.SubtreeActivity();
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            if (!gameObject._awakeDeferred) GameObject.ApplyActivityChanges(before);
            hasChanged = true;
        }

        /// <summary>A child by name, or a descendant by a path of names separated by '/'; inactive ones too.</summary>
        public Transform? Find(string n)
        {
            Transform? current = this;
            foreach (string part in n.Split('/'))
            {
                if (current == null) return null;
                if (part.Length == 0) continue;
                current = part == ".." ? current._parent : current._children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return current;
        }
        [Obsolete] public Transform? FindChild(string n) => Find(n);

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        // ---- Local ----

        public Vector3 localPosition { get => _localPosition; set { _localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => _localRotation; set { _localRotation = Quaternion.Normalize(value); hasChanged = true; } }
        public Vector3 localScale { get => _localScale; set { _localScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            this.localPosition = localPosition;
            this.localRotation = localRotation;
        }
        public void GetLocalPositionAndRotation(out Vector3 localPosition, out Quaternion localRotation)
        {
            localPosition = _localPosition;
            localRotation = _localRotation;
        }

        // ---- World ----

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition);
            set => localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// This stub multiplies the local scales of this transform and its ancestors axis by axis
        /// and ignores rotation. Unity derives lossyScale from the combined matrix, so under a
        /// rotated, non-uniformly scaled parent the axes can differ. For example, a child turned
        /// 90° about z under a parent scaled (2, 1, 1) gives (2, 1, 1) here, while Unity reports
        /// about (1, 2, 1).
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = _localScale;
                for (Transform? p = _parent; p != null; p = p._parent) s = Vector3.Scale(s, p._localScale);
                return s;
            }
        }
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
        {
            position = this.position;
            rotation = this.rotation;
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
        public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);

        // ---- Moving ----

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
            => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo) => position += relativeTo ? relativeTo.TransformDirection(translation) : translation;

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        // ---- Engine side ----

        /// <summary>Swaps this Transform for one of a derived type (a RectTransform), keeping its place and values.</summary>
        internal Transform ReplaceWith(Type type)
        {
            var t = (Transform)Activator.CreateInstance(type, nonPublic: true)!;
            t._gameObject = gameObject;
            t._parent = _parent;
            t._children = _children;
            t._localPosition = _localPosition;
            t._localRotation = _localRotation;
            t._localScale = _localScale;
            t._awoken = true;
            foreach (Transform c in _children) c._parent = t;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = t;
            gameObject._components[0] = t;
            _destroyed = true;
            return t;
        }

        internal override Component CloneComponent(GameObject owner)
        {
            var copy = (Transform)MemberwiseClone();
            copy.ResetIdentity();
            copy._gameObject = owner;
            copy._parent = null;
            copy._children = new List<Transform>();
            copy._awoken = true;
            owner._components.Insert(0, copy);
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get; set; } = new(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new(0.5f, 0.5f);
        /// <summary>
        /// Here anchoredPosition and localPosition are stored separately, so setting one never
        /// moves the other. In Unity, anchoredPosition is the pivot's offset from the anchor
        /// reference point, and setting it changes localPosition.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        /// <summary>
        /// The setter here drops the z part. In Unity, setting anchoredPosition3D also sets
        /// localPosition.z.
        /// </summary>
        public Vector3 anchoredPosition3D { get => new(anchoredPosition.x, anchoredPosition.y, localPosition.z); set { anchoredPosition = new Vector2(value.x, value.y); } }
        public Vector2 sizeDelta { get; set; } = new(100f, 100f);
        public Vector2 pivot { get; set; } = new(0.5f, 0.5f);
        /// <summary>
        /// In this stub offsetMin and offsetMax are plain stored values, unrelated to sizeDelta,
        /// anchoredPosition and pivot. In Unity they are derived from those values, and setting
        /// them changes sizeDelta and anchoredPosition.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// The size here is always sizeDelta and ignores the anchors and the parent. Unity adds the
        /// parent's size scaled by (anchorMax - anchorMin), so the two agree only while the anchors
        /// coincide, as they do by default.
        /// </summary>
        public Rect rect => new(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
            => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        /// <summary>
        /// This stub ignores the inset and only resizes along the edge's axis. Unity also moves
        /// both anchors to that edge and places the rect the inset away from it.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
            => SetSizeWithCurrentAnchors(edge is Edge.Left or Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
