namespace Homebrewery.Code.Enums
{
    /// <summary>
    /// Each member is named after the ArmorRender field it stands for, so renaming a member breaks
    /// that correspondence.
    /// </summary>
    internal enum ArmorRenderTarg
    {
        /// <summary>
        /// <see cref="ArmorRender._helmRender"/>
        /// </summary>
        _helmRender,

        /// <summary>
        /// <see cref="ArmorRender._meshExtraArmorRender"/>
        /// </summary>
        _meshExtraArmorRender,

        /// <summary>
        /// <see cref="ArmorRender._chestRenderDisplay"/>
        /// </summary>
        _chestRenderDisplay,

        /// <summary>
        /// <see cref="ArmorRender._robeSkirtRender"/>
        /// </summary>
        _robeSkirtRender,

        /// <summary>
        /// <see cref="ArmorRender._armCuffRender"/>
        /// </summary>
        _armCuffRender,

        /// <summary>
        /// <see cref="ArmorRender._hipMeshDisplay"/>
        /// </summary>
        _hipMeshDisplay,

        /// <summary>
        /// <see cref="ArmorRender._legPieceRender_01"/>
        /// </summary>
        _legPieceRender_01,

        /// <summary>
        /// <see cref="ArmorRender._legPieceRender_02"/>
        /// </summary>
        _legPieceRender_02,

        /// <summary>
        /// <see cref="ArmorRender._legPieceRender_03"/>
        /// </summary>
        _legPieceRender_03,

        /// <summary>
        /// <see cref="ArmorRender._legPieceRender_04"/>
        /// </summary>
        _legPieceRender_04,
    }
}
