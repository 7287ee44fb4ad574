/*
 * Clones a template GameObject under a parent and wraps the clone's MeshFilter and MeshRenderer.
 * The clone is left active, but its renderer stays hidden until a caller shows it.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Homebrewery.Code.Objects;

internal sealed class MeshComps
{
    internal readonly MeshFilter _filter;
    internal readonly MeshRenderer _render;

    internal static bool TryMakeMeshComps(GameObject gameObjectToClone, Transform parent, string name, [NotNullWhen(true)] out MeshComps meshComps)
    {
        meshComps = null;

        GameObject gameObject = Object.Instantiate(gameObjectToClone, parent);
        gameObject.name = name;
        // Both components are required. Otherwise the clone is logged and destroyed, and false is
        // returned with meshComps null.
        if (gameObject.TryGetComponent(out MeshFilter filter) && gameObject.TryGetComponent(out MeshRenderer render))
        {
            meshComps = new(filter, render);

            gameObject.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            gameObject.SetActive(true);
            meshComps._render.enabled = false;

            return true;
        }
        HB.Log($"[MeshCompsError] Something is unexpected about this GameObject: {gameObject}", 4);
        Object.Destroy(gameObject);
        return false;
    }

    private MeshComps(MeshFilter filter, MeshRenderer render)
    {
        _filter = filter;
        _render = render;
        _render.enabled = false;
    }

    internal GameObject _gameObject => _filter.gameObject;

    /// <summary>
    /// Hides the renderer and clears its mesh and main texture, but keeps the GameObject alive.
    /// </summary>
    internal void Cull()
    {
        _render.enabled = false;
        _filter.mesh = null;
        _render.material.mainTexture = null;
    }
}
