// Stand-in for glTFast's importer (GLTFast): a .glb/.gltf file's meshes as UnityEngine Meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GLTFast.Loading;
using GLTFast.Materials;
using UnityEngine;

namespace GLTFast
{
    public enum AnimationMethod { None, Legacy, Mecanim }

    public class ImportSettings
    {
        public AnimationMethod AnimationMethod { get; set; } = AnimationMethod.Legacy;
    }

    public class GltfImport
    {
        /// <summary>The file's meshes, in file order; null until a load succeeds.</summary>
        public IReadOnlyList<Mesh>? Meshes { get; private set; }

        /// <summary>Loads a local file; says whether it worked (failures are logged).</summary>
        public async Task<bool> Load(Uri url, ImportSettings? importSettings = null)
        {
            try
            {
                // In this stub, a URL that is not a file is handed to SharpGLTF as a local path,
                // and the import settings are ignored; glTFast itself downloads remote URLs and
                // applies the settings, such as the animation method.
                string path = url.IsFile ? url.LocalPath : url.OriginalString;
                SharpGLTF.Schema2.ModelRoot model = await Task.Run(() => SharpGLTF.Schema2.ModelRoot.Load(path));
                Meshes = MeshReader.Read(model);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"[glTFast] Loading {url} failed: {e.Message}");
                return false;
            }
        }

        /// <summary>Puts one child per mesh under the parent: a skinned renderer for a skinned mesh, else filter and renderer.</summary>
        public Task<bool> InstantiateMainSceneAsync(Transform parent)
        {
            if (Meshes == null) return Task.FromResult(false);
            // In this stub, each mesh becomes a direct child of the parent, with no node
            // transforms or hierarchy; glTFast instead instantiates the node tree of the file's
            // main scene.
            foreach (Mesh mesh in Meshes)
            {
                GameObject child = new(mesh.name);
                child.transform.SetParent(parent, false);
                Renderer renderer;
                if (mesh.bindposes.Length > 0) { SkinnedMeshRenderer skinned = child.AddComponent<SkinnedMeshRenderer>(); skinned.sharedMesh = mesh; renderer = skinned; }
                else { child.AddComponent<MeshFilter>().sharedMesh = mesh; renderer = child.AddComponent<MeshRenderer>(); }
                // In this stub, every submesh gets the same default material; glTFast builds
                // materials from the glTF materials in the file.
                renderer.sharedMaterials = Enumerable.Range(0, mesh.subMeshCount).Select(_ => MaterialGenerator.Default()).ToArray();
            }
            return Task.FromResult(true);
        }
    }
}

namespace GLTFast.Materials
{
    internal static class MaterialGenerator
    {
        internal static Material Default() => new(Shader.Find("glTF/PbrMetallicRoughness")) { name = "Default" };
    }
}

namespace GLTFast.Loading
{
    using SharpGLTF.Schema2;
    using N = System.Numerics;

    internal static class MeshReader
    {
        // glTF is right-handed, Unity left-handed: x is mirrored, triangle winding flipped, v flipped.
        private static readonly N.Matrix4x4 _mirror = N.Matrix4x4.CreateScale(-1f, 1f, 1f);

        internal static List<UnityEngine.Mesh> Read(ModelRoot model)
        {
            List<UnityEngine.Mesh> meshes = new();
            foreach (SharpGLTF.Schema2.Mesh source in model.LogicalMeshes)
            {
                Skin? skin = model.LogicalNodes.FirstOrDefault(n => n.Mesh == source && n.Skin != null)?.Skin;
                List<Vector3> vertices = new(), normals = new();
                List<Vector2> uv = new();
                List<BoneWeight> weights = new();
                List<int[]> submeshes = new();
                bool hasNormals = true;

                foreach (MeshPrimitive primitive in source.Primitives)
                {
                    int start = vertices.Count;
                    IList<N.Vector3> positions = primitive.GetVertexAccessor("POSITION").AsVector3Array();
                    int count = positions.Count;
                    vertices.AddRange(positions.Select(p => new Vector3(-p.X, p.Y, p.Z)));
                    IList<N.Vector3>? n = primitive.GetVertexAccessor("NORMAL")?.AsVector3Array();
                    hasNormals &= n != null;
                    if (n != null) normals.AddRange(n.Select(v => new Vector3(-v.X, v.Y, v.Z)));
                    IList<N.Vector2>? t = primitive.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array();
                    uv.AddRange(Enumerable.Range(0, count).Select(i => t == null ? Vector2.zero : new Vector2(t[i].X, 1f - t[i].Y)));
                    IList<N.Vector4>? j = primitive.GetVertexAccessor("JOINTS_0")?.AsVector4Array();
                    IList<N.Vector4>? w = primitive.GetVertexAccessor("WEIGHTS_0")?.AsVector4Array();
                    if (skin != null)
                        weights.AddRange(Enumerable.Range(0, count).Select(i => j == null || w == null ? default : new BoneWeight
                        {
                            boneIndex0 = (int)j[i].X, boneIndex1 = (int)j[i].Y, boneIndex2 = (int)j[i].Z, boneIndex3 = (int)j[i].W,
                            weight0 = w[i].X, weight1 = w[i].Y, weight2 = w[i].Z, weight3 = w[i].W,
                        }));
                    submeshes.Add(primitive.GetTriangleIndices().SelectMany(f => new[] { start + f.A, start + f.C, start + f.B }).ToArray());
                }

                UnityEngine.Mesh mesh = new() { name = source.Name ?? $"Mesh {source.LogicalIndex}" };
                mesh.vertices = vertices.ToArray();
                if (hasNormals) mesh.normals = normals.ToArray();
                mesh.uv = uv.ToArray();
                mesh.subMeshCount = submeshes.Count;
                for (int i = 0; i < submeshes.Count; i++) mesh.SetTriangles(submeshes[i], i);
                if (skin != null)
                {
                    mesh.boneWeights = weights.ToArray();
                    mesh.bindposes = skin.InverseBindMatrices.Select(ToUnity).ToArray();
                }
                if (!hasNormals) mesh.RecalculateNormals();
                meshes.Add(mesh);
            }
            return meshes;
        }

        private static Matrix4x4 ToUnity(N.Matrix4x4 m)
        {
            m = _mirror * m * _mirror;
            // System.Numerics stores row vectors; Unity's columns are its rows.
            return new Matrix4x4(new Vector4(m.M11, m.M12, m.M13, m.M14), new Vector4(m.M21, m.M22, m.M23, m.M24),
                new Vector4(m.M31, m.M32, m.M33, m.M34), new Vector4(m.M41, m.M42, m.M43, m.M44));
        }
    }
}
