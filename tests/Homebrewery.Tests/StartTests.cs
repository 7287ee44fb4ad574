/*
 * Checks that the plugin has started in the running game: a current Phone, its config file,
 * Harmony patches owned by Homebrewery, the command log line, its components on the main player
 * and race model, and no error lines.
 */
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using Homebrewery.Code.Component;
using Xunit;

namespace Homebrewery.Tests;

[Collection("Game")]
public sealed class StartTests(GameFixture game)
{
    [Fact]
    public void PluginStartsAndItsPostLoadSetupRuns()
    {
        Assert.NotNull(Phone._current);
        Assert.True(File.Exists(Path.Combine(Paths.ConfigPath, "Homebrewery", "Homebrewery.cfg")));
        Assert.Contains(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m)!.Owners.Contains("Homebrewery"));
        Assert.Contains("Registering chat commands!", game.Lines());
        Player player = Player._mainPlayer;
        Assert.NotNull(player.GetComponent<CondEffectManager>());
        Assert.NotNull(player.GetComponent<CameraDX>());
        Assert.Null(player.GetComponent<WakeUpCall>());
        Assert.NotNull(player._pVisual._playerRaceModel.GetComponent<CharDisplayManager>());
        // Error and Fatal are OR'd into one LogLevel flags value, so a single query covers both
        // levels.
        Assert.Empty(game.Lines(LogLevel.Error | LogLevel.Fatal, startOnly: true));
    }
}
