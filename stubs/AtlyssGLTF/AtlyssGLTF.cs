// Stand-in for the glTF import mod's plugin (Marioalexsan.AtlyssGLTF) and the import settings it offers.
using BepInEx;
using GLTFast;

namespace Marioalexsan.AtlyssGLTF
{
    [BepInPlugin("Marioalexsan.AtlyssGLTF", "AtlyssGLTF", "1.0.0")]
    public class AtlyssGLTF : BaseUnityPlugin
    {
        public static AtlyssGLTF Plugin { get; private set; } = null!;

        /// <summary>Whether imported meshes stay readable after upload.</summary>
        public static bool ForceReadableMeshes = true;

        /// <summary>Settings for models rigged for the game's Mecanim animator.</summary>
        public ImportSettings ImportMecanim { get; } = new() { AnimationMethod = AnimationMethod.Mecanim };

        public AtlyssGLTF() { Plugin = this; }
    }
}
