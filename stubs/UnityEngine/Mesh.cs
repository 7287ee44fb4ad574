// Stand-in for UnityEngine.Mesh, Bounds and BoneWeight (CoreModule): a mesh keeps the data set on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center, m_Extents;
        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object? obj) => obj is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
        public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
    }

    [Serializable]
    public struct BoneWeight : IEquatable<BoneWeight>
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
        public bool Equals(BoneWeight o) => boneIndex0 == o.boneIndex0 && boneIndex1 == o.boneIndex1 && boneIndex2 == o.boneIndex2 && boneIndex3 == o.boneIndex3
            && weight0 == o.weight0 && weight1 == o.weight1 && weight2 == o.weight2 && weight3 == o.weight3;
        public override bool Equals(object? obj) => obj is BoneWeight b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(boneIndex0, boneIndex1, boneIndex2, boneIndex3, weight0, weight1, weight2, weight3);
    }

    public sealed class Mesh : Object
    {
        internal sealed class BlendShape
        {
            public string name = "";
            public List<(float weight, Vector3[] dv, Vector3[]? dn, Vector3[]? dt)> frames = new();
        }

        private Vector3[] _vertices = Array.Empty<Vector3>();
        private Vector3[] _normals = Array.Empty<Vector3>();
        private Vector4[] _tangents = Array.Empty<Vector4>();
        private Color[] _colors = Array.Empty<Color>();
        private Vector2[][] _uvs = new Vector2[8][];
        private List<int[]> _submeshes = new() { Array.Empty<int>() };
        private Matrix4x4[] _bindposes = Array.Empty<Matrix4x4>();
        private BoneWeight[] _boneWeights = Array.Empty<BoneWeight>();
        private List<BlendShape> _blendShapes = new();
        private bool _readable = true;

        public Mesh() { for (int i = 0; i < _uvs.Length; i++) _uvs[i] = Array.Empty<Vector2>(); }

        public bool isReadable => _readable;
        public int vertexCount => _vertices.Length;
        public Bounds bounds { get; set; }
        /// <summary>
        /// Unity logs an error and returns an empty array when these getters read a mesh whose
        /// isReadable is false; this stub still returns the data.
        /// </summary>
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public Vector4[] tangents { get => (Vector4[])_tangents.Clone(); set => _tangents = (Vector4[])(value ?? Array.Empty<Vector4>()).Clone(); }
        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])(value ?? Array.Empty<Color>()).Clone(); }
        public Vector2[] uv { get => GetUV(0); set => SetUV(0, value); }
        public Vector2[] uv2 { get => GetUV(1); set => SetUV(1, value); }
        private Vector2[] GetUV(int channel) => (Vector2[])_uvs[channel].Clone();
        private void SetUV(int channel, Vector2[]? value) => _uvs[channel] = (Vector2[])(value ?? Array.Empty<Vector2>()).Clone();
        /// <summary>
        /// Unlike Unity, this setter neither checks indices against vertexCount nor recalculates
        /// bounds.
        /// </summary>
        public int[] triangles { get => _submeshes.SelectMany(s => s).ToArray(); set { _submeshes = new() { (int[])(value ?? Array.Empty<int>()).Clone() }; } }
        public int subMeshCount
        {
            get => _submeshes.Count;
            set { while (_submeshes.Count < value) _submeshes.Add(Array.Empty<int>()); if (value < _submeshes.Count) _submeshes.RemoveRange(value, _submeshes.Count - value); }
        }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])_bindposes.Clone(); set => _bindposes = (Matrix4x4[])(value ?? Array.Empty<Matrix4x4>()).Clone(); }
        public BoneWeight[] boneWeights { get => (BoneWeight[])_boneWeights.Clone(); set => _boneWeights = (BoneWeight[])(value ?? Array.Empty<BoneWeight>()).Clone(); }

        public int[] GetTriangles(int submesh) => (int[])_submeshes[submesh].Clone();
        public void SetTriangles(int[] triangles, int submesh) => SetTriangles(triangles, submesh, true);
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            // Unity throws for a submesh index at or past subMeshCount; this stub grows the count
            // instead.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            _submeshes[submesh] = (int[])triangles.Clone();
            if (calculateBounds) RecalculateBounds();
        }

        public int blendShapeCount => _blendShapes.Count;
        public int GetBlendShapeIndex(string blendShapeName) => _blendShapes.FindIndex(b => b.name == blendShapeName);
        public string GetBlendShapeName(int shapeIndex) => _blendShapes[shapeIndex].name;
        /// <summary>
        /// Unity rejects a frame whose deltas don't match vertexCount or whose weight isn't above
        /// the previous frame's; this stub takes any frame.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[]? deltaNormals, Vector3[]? deltaTangents)
        {
            BlendShape? shape = _blendShapes.Find(b => b.name == shapeName);
            if (shape == null) _blendShapes.Add(shape = new BlendShape { name = shapeName });
            shape.frames.Add((frameWeight, (Vector3[])deltaVertices.Clone(), (Vector3[]?)deltaNormals?.Clone(), (Vector3[]?)deltaTangents?.Clone()));
        }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _vertices = Array.Empty<Vector3>(); _normals = Array.Empty<Vector3>(); _tangents = Array.Empty<Vector4>(); _colors = Array.Empty<Color>();
            for (int i = 0; i < _uvs.Length; i++) _uvs[i] = Array.Empty<Vector2>();
            _submeshes = new() { Array.Empty<int>() };
            _boneWeights = Array.Empty<BoneWeight>();
            _blendShapes.Clear();
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            foreach (int[] tris in _submeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = _vertices[tris[i]], b = _vertices[tris[i + 1]], c = _vertices[tris[i + 2]];
                    Vector3 face = Vector3.Cross(b - a, c - a);
                    n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        /// <summary>Sends the mesh to the GPU; markNoLongerReadable drops the CPU copy in Unity, so only isReadable changes.</summary>
        public void UploadMeshData(bool markNoLongerReadable) { if (markNoLongerReadable) _readable = false; }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy._blendShapes = _blendShapes.Select(b => new BlendShape { name = b.name, frames = new(b.frames) }).ToList();
            return copy;
        }
    }
}
