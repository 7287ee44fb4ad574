// Stand-in for the CodeTalker mod's plugin entry: makes the mod known to BepInEx under its GUID.
using BepInEx;

namespace CodeTalker
{
    [BepInPlugin("CodeTalker", "CodeTalker", "1.0.0")]
    public class CodeTalkerPlugin : BaseUnityPlugin { }
}
