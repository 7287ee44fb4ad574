namespace Homebrewery.Code.Enums
{
    /// <summary>
    /// Members are named after the mesh fields they target. The _LEFT and _RIGHT variants target
    /// one side each.
    /// </summary>
    internal enum MeshTarg
    {
        _capeMesh,
        _helmOverrideMesh,

        // Chestpiece
        _meshExtra,
        _neckCollarMesh,
        _armCuffMesh,
        _armCuffMesh_LEFT, // Left arm
        _armCuffMesh_RIGHT, // Right arm
        _shoulderpadMesh,
        _shoulderpadMesh_LEFT, // Left arm
        _shoulderpadMesh_RIGHT, // Right arm

        // Leggings
        _ankleCuffMesh,
        _ankleCuffMesh_LEFT, // Left leg
        _ankleCuffMesh_RIGHT, // Right leg

        _shieldMesh,
        _shieldStowedMesh,
        weaponMesh,
        _weaponStowedMesh,

        /// <summary>
        /// Hair and HelmHair do not follow the field-style names used above.
        /// </summary>
        Hair,
        HelmHair
    }
}
