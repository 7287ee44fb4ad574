namespace Homebrewery.Code.Enums
{
    internal enum TexTarg
    {
        /// <summary>
        /// Icon and Armor apply to every item; the members below are specific to each part.
        /// </summary>
        Icon,
        Armor,

        /// Leggings, not Chestpiece
        Leggings_LegPiece1,
        /// Leggings, not Chestpiece
        Leggings_LegPiece2,
        /// Leggings, not Chestpiece
        Leggings_LegPiece3,
        /// Leggings, not Chestpiece
        Leggings_LegPiece4,
        /// Leggings, not Chestpiece
        Leggings_AnkleCuff,
        /// Leggings, not Chestpiece
        Leggings_AnkleCuff_LEFT,
        /// Leggings, not Chestpiece
        Leggings_AnkleCuff_RIGHT,

        /// Chestpiece, not Leggings
        Chestpiece_LegOverlay,
        /// Chestpiece, not Leggings
        Chestpiece_BoobOverride,
        /// Chestpiece, not Leggings
        Chestpiece_NeckCollar,
        /// Chestpiece, not Leggings
        Chestpiece_ChestRender,
        /// Chestpiece, not Leggings
        Chestpiece_ChestRenderBoob,
        /// Chestpiece, not Leggings
        Chestpiece_RobeSkirt,
        /// Chestpiece, not Leggings
        Chestpiece_ShoulderPad,
        /// Chestpiece, not Leggings
        Chestpiece_ShoulderPad_LEFT,
        /// Chestpiece, not Leggings
        Chestpiece_ShoulderPad_RIGHT,
        /// Chestpiece, not Leggings
        Chestpiece_ArmCuff,
        /// Chestpiece, not Leggings
        Chestpiece_ArmCuff_LEFT,
        /// Chestpiece, not Leggings
        Chestpiece_ArmCuff_RIGHT,
        /// Chestpiece, not Leggings
        Chestpiece_HipMesh,

        /// <summary>
        /// Weapon and shield textures, including their stowed variants.
        /// </summary>
        Shield,
        ShieldStowed,
        Weapon,
        WeaponStowed,
        MeshExtra,

        /// <summary>
        /// Per-state eye textures, followed by skin and mouth textures.
        /// </summary>
        Eyes_Up,
        Eyes_Pissed,
        Eyes_Closed,
        Eyes_Center,
        Eyes_Right,
        Eyes_Left,
        Eyes_Down,
        Eyes_Hurt,
        Eyes_Open,
        Skin_Body,
        Skin_Leg,
        Skin_Head,
        Skin_Hair,
        Skin_Tail,
        Skin_Ear,
        Mouth_Closed,
        Mouth_Open,
        Misc,
    }
}
