/*
 * Connects to an optional external glTF plugin, found by its ID in the BepInEx plugin list, and
 * uses the GLTFast library to import GLB files. Availability and enabled state are each worked out
 * on first read and cached. One import path returns only the meshes; the other builds a full scene
 * under a storage object and rebuilds bind poses on its skinned renderer. Each method that reaches
 * into the plugin's assembly is marked NoInlining, so that reference stays inside that method's
 * own body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BepInEx.Bootstrap;
using GLTFast;
using GLTFast.Loading;
using GLTFast.Materials;
using Homebrewery.Code.Config;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Homebrewery.Code
{
    internal static class AtlyssGLTF
    {
        internal static readonly string[] _bones =
        [
            "masterBone",
            "hipCtrl",
            "hip",
            "lowBody",
            "midBody",
            "torso",
            "neck",
            "head",
            "shoulder.l",
            "arm01.l",
            "arm02.l",
            "wrist.l",
            "hand.l",
            "indexFinger.l",
            "indexFinger.l.001",
            "thumb.l",
            "thumb.l.001",
            "middleFinger.l",
            "middleFinger.l.001",
            "endFinger.l",
            "endFinger.l.001",
            "shoulder.r",
            "arm01.r",
            "arm02.r",
            "wrist.r",
            "hand.r",
            "indexFinger.r",
            "indexFinger.r.001",
            "thumb.r",
            "thumb.r.001",
            "middleFinger.r",
            "middleFinger.r.001",
            "endFinger.r",
            "endFinger.r.001",
            "boobBase.l",
            "boobMid.l",
            "boobEnd.l",
            "boobBase.r",
            "boobMid.r",
            "boobEnd.r",
            "bellyBase",
            "bellyEnd",
            "assBase.l",
            "assEnd.l",
            "assBase.r",
            "assEnd.r",
            "thigh.l",
            "leg.l",
            "foot.l",
            "foot.l.001",
            "thigh.r",
            "leg.r",
            "foot.r",
            "foot.r.001"
        ];

        /// <summary>
        /// Key looked up in Chainloader.PluginInfos to decide whether the plugin is loaded.
        /// </summary>
        public const string MOD_ID = "Marioalexsan.AtlyssGLTF";

        /// <summary>
        /// Null means not yet computed; once set, the value is kept for the rest of the process.
        /// </summary>
        private static bool? _available;
        /// <summary>
        /// Cached like _available, so a config change after the first read is not seen.
        /// </summary>
        private static bool? _enabled;

        public static bool Available
        {
            get => _available ??= Chainloader.PluginInfos.ContainsKey(MOD_ID);
        }

        public static bool Enabled
        {
            // The && short-circuits, so the config entry is only read when the plugin is present.
            get => _enabled ??= Available && !MainConfig._current._ignoreAtlyssGLTF.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static bool GetForceReadableMeshes()
        {
            // Reads a static field on the plugin's own class.
            return global::Marioalexsan.AtlyssGLTF.AtlyssGLTF.ForceReadableMeshes;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        internal static async Task<Mesh[]> ImportGLB(string objectName, string path)
        {
            Mesh[] meshes = null;
            // The long-path prefix is stripped before the path is turned into a Uri.
            Uri uri = new Uri(PathUtils.StripLongPathPrefix(path));
            GltfImport gltf = new();
            // Load reports success as a bool, and the plugin's ImportMecanim value is passed
            // through as the import setting.
            if (await gltf.Load(uri, global::Marioalexsan.AtlyssGLTF.AtlyssGLTF.Plugin.ImportMecanim)) //if success
            {
                if (gltf.Meshes != null && gltf.Meshes.Count > 0)
                {
                    // Copies the loaded meshes into a new array.
                    meshes = gltf.Meshes.ToArray();
                }
                else
                {
                    HB.Log($"[ImportGLBError] No Meshes found in file?! Glb: {objectName}");
                }
            }
            else
            {
                HB.Log($"[ImportGLBError] LoadGltfBinary returned false! Glb: {objectName}");
            }
            // Never returns null: any failure yields an empty array, so callers can iterate
            // without a null check.
            return meshes ?? Array.Empty<Mesh>();
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        internal static async Task<GameObject> ImportGLBTest(string objectName, string path)
        {
            Uri uri = new Uri(PathUtils.StripLongPathPrefix(path));
            GltfImport gltf = new();
            if (await gltf.Load(uri, global::Marioalexsan.AtlyssGLTF.AtlyssGLTF.Plugin.ImportMecanim)) //if success
            {
                GameObject go = new GameObject(objectName);
                // Parents the new object under the storage object when L() returns one, and
                // otherwise leaves it at the scene root.
                go.transform.parent = HB._glbStorage.L()?.transform;
                if (await gltf.InstantiateMainSceneAsync(go.transform))
                {
                    // Only the first SkinnedMeshRenderer found, inactive ones included, gets its
                    // bind poses rebuilt.
                    SkinnedMeshRenderer smr = go.GetComponentInChildren<SkinnedMeshRenderer>(true);
                    //its possible the bones are incorrect, so lets fix that here
                    if (smr && smr.bones.Length > 0)
                    {
                        List<Matrix4x4> bindPoses = [];
                        foreach (Transform bone in smr.bones)
                        {
                            // For example, a bone whose transform matches the renderer's gives the
                            // identity matrix.
                            Matrix4x4 matrix = bone.worldToLocalMatrix * smr.transform.localToWorldMatrix;
                            // Each bind pose maps the renderer's local space into the bone's local
                            // space, at the same index as smr.bones, which is how the renderer pairs them.
                            bindPoses.Add(matrix);
                        }
                        // This assigns to sharedMesh, so every renderer using that mesh asset gets
                        // these bind poses.
                        smr.sharedMesh.bindposes = bindPoses.ToArray();
                    }
                    return go;
                }
                HB.Log($"[ImportGLBError] InstantiateMainSceneAsync returned false! Glb: {objectName}");
            }
            else
            {
                HB.Log($"[ImportGLBError] LoadGltfBinary returned false! Glb: {objectName}");
            }
            // Null signals failure to callers, whether the load or the instantiation failed.
            return null;
        }

    }
}
