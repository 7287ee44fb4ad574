/*
 * Runs each /hb chat command through GameFixture.Type as typed input and checks the echoed chat,
 * console or game-logic lines together with the game state the command should have changed. The
 * constructor snapshots every config entry that Settings finds, and Dispose writes back only the
 * entries whose value differs, so a test may change settings freely. State that is not a config
 * entry, such as transforms, camera fields, slider ranges, world time or map weather, is saved and
 * restored by each test in its own try/finally. The Game collection lets these tests share one
 * GameFixture and keeps them from running at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using CodeTalker.Networking;
using Homebrewery.Code;
using Homebrewery.Code.Commands;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Enums;
using Homebrewery.Example;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Homebrewery.Tests;

/// <summary>
/// The /hb chat commands, each typed into the running game as the player would. Every setting a
/// command can change is put back after each test.
/// </summary>
[Collection("Game")]
public sealed class CommandTests : IDisposable
{
    /// <summary>
    /// Cache key of the dye item from the test content pack; the TestDye and Reload tests look the
    /// item up and find its dropped object by this string.
    /// </summary>
    private const string TestDyeName = "TEST Dye-Galrenex-Homebrewery-Dye-Homebrewery_Dye_Test";
    /// <summary>
    /// Shared fixture that types lines into the running game and returns the log output they
    /// produced.
    /// </summary>
    private readonly GameFixture game;
    /// <summary>
    /// Each entry paired with its boxed value at construction, so Dispose can compare against it
    /// and put it back.
    /// </summary>
    private readonly (ConfigEntryBase entry, object value)[] _settings;

    public CommandTests(GameFixture game)
    {
        this.game = game;
        // ToArray captures the values now; a lazy query would read them only at Dispose, after the
        // test had changed them.
        _settings = Settings().Select(e => (e, e.BoxedValue)).ToArray();
    }

    /// <summary>
    /// Runs after every test, pass or fail, because xUnit disposes the class instance per test.
    /// </summary>
    public void Dispose() => RestoreSettings();

    /// <summary>
    /// Writes go through EngineHost.Invoke, as the other engine-side actions in these tests do, and
    /// only changed entries are assigned, which avoids firing change handlers for values that never
    /// moved.
    /// </summary>
    private void RestoreSettings() => EngineHost.Invoke(() =>
    {
        foreach ((ConfigEntryBase entry, object value) in _settings)
            if (!Equals(entry.BoxedValue, value)) entry.BoxedValue = value;
    });

    /// <summary>The main settings, the jiggle settings and the limits files' entries.</summary>
    private static IEnumerable<ConfigEntryBase> Settings()
    {
        // Flattens a field value recursively: a single entry yields itself, a dictionary yields
        // the entries of all its values at any depth (as in the race, part and min/max layers of
        // the limits binds), and anything else yields nothing.
        static IEnumerable<ConfigEntryBase> Of(object? o) => o switch
        {
            ConfigEntryBase e => [e],
            IDictionary d => d.Values.Cast<object>().SelectMany(Of),
            _ => [],
        };
        // Reads every non-public instance field of the live MainConfig and every non-public static
        // field of JigglerCfg by reflection, so a setting added later is covered without editing
        // this list.
        return typeof(MainConfig).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(f => f.GetValue(MainConfig._current))
            .Concat(typeof(JigglerCfg).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Select(f => f.GetValue(null)))
            .Append(ConfigManager._yourLimitsBinds).SelectMany(Of);
    }

    /// <summary>
    /// The local player, read afresh on each access so the tests always see the current object.
    /// </summary>
    private static Player P => Player._mainPlayer;
    private static PlayerRaceModel Model => P._pVisual._playerRaceModel;
    /// <summary>
    /// Builds the "on"/"off" word that toggle messages print, so a test can predict the message
    /// from the value before the toggle.
    /// </summary>
    private static string OnOff(bool on) => on ? "on" : "off";

    /// <summary>Types the line and checks that the chat shows the given text.</summary>
    private string Expect(string line, string printed)
    {
        // Type returns the log text produced by this line, so Contains only matches this command's
        // output.
        string output = game.Type(line);
        // The "[Chat] " prefix ties the match to the chat-box copy of the message and not to the
        // console copy.
        Assert.Contains("[Chat] " + printed, output);
        // Returned so callers can check for more text in the same output, as the bad-argument
        // theory does.
        return output;
    }

    [Fact]
    public void Fx_RunsTheNamedEffectOnThePlayer()
    {
        // Baseline speed; after the 0.5 s effect runs out, the value must return to it within
        // three decimal places.
        float speed = P._pMove._movSpeed;
        Expect("/hb effect speed 0.5 0.5", "Applying Speed for 0.5s at 0.5 power!");
        Assert.True(P._pMove._movSpeed > speed);
        EngineHost.RunSeconds(1f);
        Assert.Equal(speed, P._pMove._movSpeed, 3);
    }

    [Fact]
    public void Scale_ReadsSavesResetsAndChangesASliderOverTime()
    {
        // A ref local, so the finally block can write the old depth back into the display
        // manager's own storage.
        ref float depth = ref CharDisplayManager._local.GetDepth();
        float butt = Model._bottomWeight, oldDepth = depth, pitch = P._pSound._voicePitch;
        try
        {
            Expect("/hb scale butt", $"Value for butt is {butt:N2}");
            // "ass" is accepted as another name for the butt slider; the target is 30 above the
            // start value, reached over 1 s.
            Expect($"/hb slider ass {butt + 30} 1", $"ass scaling from {butt:N2} to {butt + 30} over 1s");
            // 1.2 s gives the 1 s scaling effect time to finish before the final value is checked.
            EngineHost.RunSeconds(1.2f);
            // Precision 0 rounds to whole units, which tolerates the small overshoot or shortfall
            // of a timed ramp.
            Assert.Equal(butt + 30, Model._bottomWeight, 0);
            Expect("/hb scale save", "Saved current values to your save file!");
            Assert.Equal(Model._bottomWeight, ProfileDataManager._current._characterFile._appearanceProfile._bottomWeight);
            // Rewrites the saved value behind the game's back, so the reset that follows has a
            // different value to reload and the test can tell that it really read the save file.
            ProfileDataManager._current._characterFile._appearanceProfile._bottomWeight = butt;
            Expect("/hb scale reset", "Reloaded values from your save file!");
            Assert.Equal(butt, Model._bottomWeight);
            // The voice keeps its new pitch once its effect ends and sends the looks.
            Expect($"/hb scale voice {pitch + 0.5f} 1", "voice scaling from");
            EngineHost.RunSeconds(1.2f);
            Assert.Equal(pitch + 0.5f, P._pSound._voicePitch, 1);
            // Depth is a value of its own, not a copy of the width, and is saved when it ends as the others are.
            MainConfig._current._resizeEffectsGetSaved.Value = true;
            int saves = game.Lines().Count(l => l.StartsWith("Game just saved Slot"));
            Expect($"/hb scale depth {oldDepth + 0.5f} 1", $"depth scaling from {oldDepth:N2}");
            EngineHost.RunSeconds(1.2f);
            // Depth shows up as the armature's z scale; the target is checked to one decimal
            // place.
            Assert.Equal(oldDepth + 0.5f, Model._armatureTransform.localScale.z, 1);
            Assert.True(game.Lines().Count(l => l.StartsWith("Game just saved Slot")) > saves);
        }
        finally
        {
            // Restores depth and pitch in both the sound component and the appearance struct, then
            // saves, so the save file holds the original looks again.
            depth = oldDepth;
            P._pSound._voicePitch = P._pVisual._playerAppearanceStruct._voicePitch = pitch;
            game.Type("/hb scale save");
        }
    }

    [Fact]
    public void Look_SetsTheEyeState()
    {
        Expect("/hb eyes left 0.5", "Setting eyes to EyesLeft!");
        Assert.Equal(EyeCondition.Left, Model._currentEyeCondition);
        EngineHost.RunSeconds(1.5f);
    }

    [Fact]
    public void Mouth_OpensTheMouth()
    {
        Expect("/hb mouth 0.5", "Opening mouth!");
        Assert.Equal(MouthCondition.Open, Model._currentMouthCondition);
        EngineHost.RunSeconds(1.5f);
    }

    [Fact]
    public void Cam_SubcommandsChangeTheirCameraDXSettings()
    {
        // Camera state outside the config (component enable, key codes, far clip, position adjust,
        // slider ranges) is captured here and restored in the finally block.
        MainConfig c = MainConfig._current;
        CameraDX cam = CameraDX._current;
        Camera camera = CameraFunction._current._mainCamera;
        Slider horiz = SettingsManager._current._cameraHorizPosSlider, vert = SettingsManager._current._cameraVertPosSlider;
        (bool enabled, KeyCode zoomIn, KeyCode zoomOut, float far, Vector3 adjust) = (cam.enabled, Controls._zoomIn, Controls._zoomOut, camera.farClipPlane, CameraFunction._current.positionAdjust);
        (float hMin, float hMax, float vMin, float vMax) = (horiz.minValue, horiz.maxValue, vert.minValue, vert.maxValue);
        try
        {
            // Starts with CameraDX and the far-clip override off, so the bare "/hb camera" must
            // switch CameraDX on and the later "far" must switch the override on.
            c._cameraDX.Value = false;
            c._cameraDX_OverrideFarClipPlane.Value = false;
            Expect("/hb camera", "CameraDX is now on");
            Assert.True(cam.enabled);
            // The expected text is built from the value before the command runs, because arguments
            // are evaluated before Expect types the line; each toggle must print the opposite of
            // the old state.
            Expect("/hb cam head", "CameraDX CameraOrbitsHead is now " + OnOff(!c._cameraDX_CameraOrbitsHead.Value));
            Expect("/hb cam hide", "CameraDX AlwaysShowPlayer is now " + OnOff(!c._cameraDX_AlwaysShowPlayer.Value));
            Expect("/hb cam collide", "CameraDX IgnoreCollision is now " + OnOff(!c._cameraDX_IgnoreCollision.Value));
            Expect("/hb cam zoom 1 30 x", "CameraDX Min: 1, Max: 30"); // words past the third are ignored
            Expect("/hb cam min 2", "CameraDX MinZoom is now 2");
            Expect("/hb cam max 20", "CameraDX MaxZoom is now 20");
            Expect("/hb cam step 2", "CameraDX ZoomStep is now 2");
            Expect("/hb cam speed 3", "CameraDX ZoomSpeed is now 3");
            // Checks the four zoom values together after min, max, step and speed were each set on
            // their own.
            Assert.Equal((2f, 20f, 2f, 3f), (c._cameraDX_MinZoom.Value, c._cameraDX_MaxZoom.Value, c._cameraDX_ZoomStep.Value, c._cameraDX_ZoomSpeed.Value));
            Expect("/hb cam reset", "CameraDX options set to false");
            // The reset writes these fixed zoom values and, as the next assert shows, clears the
            // three toggles as well.
            Assert.Equal((0.6f, 60f, 35.5f, 65.5f), (c._cameraDX_MinZoom.Value, c._cameraDX_MaxZoom.Value, c._cameraDX_ZoomStep.Value, c._cameraDX_ZoomSpeed.Value));
            Assert.False(c._cameraDX_CameraOrbitsHead.Value || c._cameraDX_AlwaysShowPlayer.Value || c._cameraDX_IgnoreCollision.Value);

            // "key", "bind" and "keys" all reach the extra-keys subcommands; a bind updates both
            // the config string and the live KeyCode in Controls.
            Expect("/hb cam key", "CameraDX ExtraKeys are now " + OnOff(!c._cameraDX_ExtraKeys.Value));
            Expect("/hb cam bind in end", "CameraDX ExtraKeys Zoom In bind is now End");
            Expect("/hb cam keys out home", "CameraDX ExtraKeys Zoom Out bind is now Home");
            Assert.Equal(("End", KeyCode.End, KeyCode.Home), (c._cameraDX_ExtraKeys_ZoomIn.Value, Controls._zoomIn, Controls._zoomOut));
            Expect("/hb cam key step", "CameraDX ExtraKeysStepMode is now " + OnOff(!c._cameraDX_ExtraKeys_StepMode.Value));
            // The reset gives back the config defaults.
            Expect("/hb cam key reset", "CameraDX ExtraKeys Zoom Out bind reset to PageDown");
            // The stored defaults are strings, so the live KeyCodes are formatted to their names
            // to compare.
            Assert.Equal((c._cameraDX_ExtraKeys_ZoomIn.DefaultValue, c._cameraDX_ExtraKeys_ZoomOut.DefaultValue), ($"{Controls._zoomIn}", $"{Controls._zoomOut}"));

            // "up" sets the vertical slider's maximum and "left" the horizontal slider's minimum,
            // and the vertical one is also written to config.
            Expect("/hb cam offset up 0.5", "Camera max Vertical offset (Up) is 0.5");
            Expect("/hb cam offset left -0.4", "Camera min Horizontal offset (Left) is -0.4");
            Assert.Equal((0.5f, -0.4f, 0.5f), (vert.maxValue, horiz.minValue, c._camera_VerticalMax.Value));
            Expect("/hb cam offset reset", "Camera Vertical offset range reset: -0.1 to 0.15");

            // Asking for 5 prints 10, so the command raises the distance to 10; the assert after
            // "far" shows the camera actually uses 10 once the override is on.
            Expect("/hb cam farclip 5", "FarClipPlane distance is now 10");
            Expect("/hb cam far", "OverrideFarClipPlane is now on!");
            Assert.Equal(10f, camera.farClipPlane);
            // "off" clears the config value and disables the component together.
            Expect("/hb cam off", "CameraDX is now off");
            Assert.False(c._cameraDX.Value || cam.enabled);
        }
        finally
        {
            (cam.enabled, Controls._zoomIn, Controls._zoomOut, camera.farClipPlane, CameraFunction._current.positionAdjust) = (enabled, zoomIn, zoomOut, far, adjust);
            (horiz.minValue, horiz.maxValue, vert.minValue, vert.maxValue) = (hMin, hMax, vMin, vMax);
        }
    }

    [Fact]
    public void Food_PrintsAddsToTheLevelAndSetsItsSettings()
    {
        MainConfig c = MainConfig._current;
        // The food level is a static field, not a config entry, so it is restored by hand.
        float level = HB._foodLevel;
        try
        {
            Expect("/hb food", "Food level is currently: ");
            // A capacity of 1 comes out as 2, and a later request for level 5 comes out as 2,
            // capped by that capacity.
            Expect("/hb food cap 1", "FoodCapacity is now 2");
            Expect("/hb food 5", "Food level is now: 2");
            Expect("/hb food rate 20", "FoodDigestRate is now 20");
            // "rate" with no number puts back the config default.
            Expect("/hb food rate", $"FoodDigestRate is now {c._foodDigestRate.DefaultValue}");
            Expect("/hb food bypass", $"BypassFoodCapacity is now {!c._bypassFoodCapacity.Value}");
            // The message names the new mode, so it reads "Off" when the setting was on before the
            // command.
            Expect("/hb food fatlyss", "Fatlyss Mode is now " + (c._fatlyss.Value ? "Off" : "On"));
        }
        finally { HB._foodLevel = level; }
    }

    [Fact]
    public void Blink_TogglesAndSetsTheBlinkPatch()
    {
        MainConfig c = MainConfig._current;
        // Forces the patch off first so the bare "/hb blink" that follows must turn it on.
        Expect("/hb blink off", "BlinkPatch is now off");
        Expect("/hb blink", "BlinkPatch is now on");
        Assert.True(c._blinkPatch.Value);
        // 150 is clamped to 99; "reset" then restores 30.
        Expect("/hb blink 150", "BlinkPercent is now 99");
        Expect("/hb blink reset", "BlinkPercent set to default (30)");
        Assert.Equal(30f, c._blinkPercent.Value);
    }

    [Fact]
    public void Unstuck_LiftsAndTurnsThePlayer()
    {
        (Vector3 position, Quaternion rotation) = (P.transform.position, P.transform.rotation);
        try
        {
            // A 90° yaw is set so the nudge can be seen turning the player back to 0° while it
            // lifts them by 1 unit.
            P.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Expect("/hb nudge", "Nudged you slightly.");
            Assert.Equal(position.y + 1f, P.transform.position.y, 3);
            Assert.Equal(0f, P.transform.rotation.eulerAngles.y, 3);
        }
        finally { (P.transform.position, P.transform.rotation) = (position, rotation); }
    }

    [Fact]
    public void Call_StartsTheContactsDialogAndRedials()
    {
        try
        {
            // "skype" is accepted as a name for the call command, and the Vanity contact opens a
            // dialog with the vanity mirror NPC.
            Expect("/hb skype vanity", "Called Vanity");
            Assert.True(DialogManager._current._isDialogEnabled);
            Assert.Equal("_npc_vanityMirror", DialogManager._current._cachedNpc.name);
            EngineHost.Invoke(DialogManager._current.End_Dialog);
            // Lets a few frames pass so the ended dialog is closed before the redial.
            GameLauncher.Frames(5);
            // "phone" without a contact calls the last one again.
            Expect("/hb phone", "Called Vanity");
            Assert.True(DialogManager._current._isDialogEnabled);
            EngineHost.Invoke(DialogManager._current.End_Dialog);
            // No call while the player can't move.
            P._pMove._movementLockType = MovementLockType.Action;
            game.Type("/hb call portal");
            Assert.Equal("Can't make a call right now!", ErrorPromptTextManager.current._errorPromptText);
            Assert.False(DialogManager._current._isDialogEnabled);
        }
        finally
        {
            P._pMove._movementLockType = MovementLockType.None;
            EngineHost.Invoke(DialogManager._current.End_Dialog);
            // Ends any dialog still open and waits ten frames so the next test starts with no
            // dialog.
            GameLauncher.Frames(10);
        }
    }

    [Fact]
    public void Wiki_OpensThePageOrASearch()
    {
        Expect("/hb wiki dyes", "Opening Only-Dyes Properties page!");
        // The last opened URL is the page for the named topic; free text becomes a search, with
        // "&" and "/" percent-encoded in the query.
        Assert.Equal("https://github.com/Galrenex-232/Homebrewery/wiki/Properties-that-only-Dyes-have", Application.openedUrls[^1]);
        Expect("/hb wiki tails&ears", "Searching wiki for your args!");
        Assert.Equal("https://github.com/search?q=repo%3AGalrenex-232%2FHomebrewery+tails%26ears&type=wikis", Application.openedUrls[^1]);
    }

    [Fact]
    public void Xyz_PrintsThePlayersPosition()
    {
        Vector3 position = P.transform.position;
        try
        {
            // A fixed position makes the printed coordinates predictable; 2 prints without a
            // decimal part.
            P.transform.position = new Vector3(1.5f, 2f, -3f);
            Expect("/hb xyz", "Your position is:\nX: 1.5,\nY: 2,\nZ: -3");
        }
        finally { P.transform.position = position; }
    }

    [Fact]
    public void MyLimits_ReadsAndWritesTheNamedRacesLimitsAndSendsThem()
    {
        CharDisplayManager man = CharDisplayManager._local;
        (RaceType other, string name) = man._race == RaceType.Byrdle ? (RaceType.Imp, "gob") : (RaceType.Byrdle, "bird");
        // The butt max of that race is read first, because the message repeats the unchanged max
        // next to the new min.
        float butt = ConfigManager._yourLimitsBinds[other][CondType.Butt][MinMax.Max].Value;
        // Packets already sent are counted so the check below looks only at packets sent by this
        // command.
        int sent = CodeTalkerNetwork.SentPackets.Count;
        try
        {
            Expect($"/hb mylimits {name} butt min 5", $"Your {other} range for Butt is now Min: 5 / Max: {butt}");
            Assert.Equal(5f, ConfigManager._yourLimitsBinds[other][CondType.Butt][MinMax.Min].Value);
            // Index 2 of the local limits is where 5 would appear if the other race's edit had
            // leaked into the local model.
            Assert.NotEqual(5f, man.GetAllLimits()[2]);
            // A packet of type BF whose V starts with 1 must be among those sent after the edit.
            Assert.Contains(CodeTalkerNetwork.SentPackets.Skip(sent), p => p.Packet is BF { V: [1f, ..] });
            // "me" targets the local race; the new depth range then appears at indices 20 and 21
            // of the local limits.
            Expect("/hb mylimits me depth 0.5 3", $"Your {man._race} range for Depth is now Min: 0.5 / Max: 3");
            Assert.Equal(new[] { 0.5f, 3f }, man.GetAllLimits()[20..]);
            // With no numbers the command only prints the current range.
            Expect("/hb mylimits me depth", $"Your {man._race} range for Depth is Min: 0.5 / Max: 3");
        }
        finally
        {
            // The limits binds are restored first, then loaded into the display manager, because
            // the manager keeps its own copy of the limits, which the restore alone would not
            // change.
            RestoreSettings();
            EngineHost.Invoke(() => man.LoadLimits(ConfigManager._yourLimitsBinds));
        }
    }

    [Fact]
    public void TestDye_PrintsSetsWrapsAndDropsTheOwnPacksTestDye()
    {
        // The test dye must already be loaded from the test pack, or none of the commands below
        // have a target.
        Assert.True(GameManager._current._cachedScriptableItems.ContainsKey(TestDyeName));
        try
        {
            Expect("/hb testdye", "TEST Dye is currently Hue:0.00, Sat:1.00, Bri:0.00, Con:1.00");
            // Four numbers set hue, saturation, brightness and contrast in that order.
            Expect("/hb testdye 10 1.5 0.2 1.1", "TEST Dye is currently Hue:10.00, Sat:1.50, Bri:0.20, Con:1.10");
            // Adding 400 to a hue of 10 gives 410, which prints as -310, 720 lower.
            Expect("/hb testdye hue + 400", "TEST Dye Hue is now: -310.00");
            // 5 is clamped to 2, and the item's dye parameters hold the clamped value.
            Expect("/hb testdye sat 5", "TEST Dye Saturation is now: 2.00");
            Assert.Equal(2f, ((ScriptableArmorDye)GameManager._current._cachedScriptableItems[TestDyeName])._dyeParams._saturation);
            Expect("/hb testdye give", "Spawned a TEST Dye!");
            // The spawned item is found by its object name and destroyed so it does not stay in
            // the scene.
            GameObject drop = GameObject.Find("_itemObject_" + TestDyeName);
            Assert.NotNull(drop);
            EngineHost.Invoke(() => UnityEngine.Object.Destroy(drop));
        }
        finally { game.Type("/hb testdye 0 1 0 1"); }
    }

    [Fact]
    public void Log_SetsTheLevelAndTogglesCommandOutputInTheConsole()
    {
        MainConfig c = MainConfig._current;
        // Starts with chat-box output only; "log cmd" must add the console flag and keep the chat
        // one.
        c._logCommands.Value = CmdLogsIn.ChatBox;
        // This line is checked without the chat prefix because it is the console copy, marked
        // "Cmd:".
        Assert.Contains("Cmd: LogCommands in console is now on!", game.Type("/hb log cmd"));
        Assert.Equal(CmdLogsIn.ChatBox | CmdLogsIn.BepinConsole, c._logCommands.Value);
        Expect("/hb log 2", "LogLevel: 2 (Messages, Cautions, Errors)");
        // A level of 9 is clamped to 4.
        Expect("/hb log 9", "LogLevel: 4 (Only Errors)");
        Assert.Equal(4, c._logLevel.Value);
    }

    [Fact]
    public void CommandOutputGoesWhereTheChatCommandOutputSettingSays()
    {
        // Output goes to game-logic messages and the console but not the chat; the game-logic copy
        // keeps the red color tags and the console copy drops them.
        MainConfig._current._logCommands.Value = CmdLogsIn.LogicMessage | CmdLogsIn.BepinConsole;
        string output = game.Type("/hb xyz");
        Assert.Contains("[GameLogic] Your position is:", output);
        Assert.Contains("Cmd: Your position is:", output);
        Assert.DoesNotContain("[Chat]", output);
        output = game.Type("/hb fx nope");
        Assert.Contains("[GameLogic] <color=red>Invalid Effect Name: nope</color>", output);
        Assert.Contains("Cmd: Invalid Effect Name: nope", output);
        // With Nowhere, a successful command prints nothing at all.
        MainConfig._current._logCommands.Value = CmdLogsIn.Nowhere;
        Assert.DoesNotContain("Your position", game.Type("/hb xyz"));
    }

    [Fact]
    public void Freecam_TogglesLocksTurnsItsAxesAndSetsItsSpeed()
    {
        CameraDX cam = CameraDX._current;
        bool enabled = cam.enabled, axis = cam._freecamAxis;
        // With CameraDX off, both the bare command and "lock" are refused before anything else is
        // checked.
        MainConfig._current._cameraDX.Value = false;
        Expect("/hb fc", "<color=#FF0000>Freecam requires CameraDX to be on! (Use '/hb cam')</color>");
        Expect("/hb fc lock", "<color=#FF0000>Freecam requires CameraDX to be on! (Use '/hb cam')</color>");
        try
        {
            // Both the config value and the component must be on for freecam to start.
            MainConfig._current._cameraDX.Value = cam.enabled = true;
            // An Action lock already on the player blocks "fc lock" from switching freecam on.
            P._pMove._movementLockType = MovementLockType.Action;
            Expect("/hb fc lock", "<color=#FF0000>Couldn't switch on Freecam!</color>");
            Assert.False(cam._freecam);
            P._pMove._movementLockType = MovementLockType.None;
            // Switching freecam on also locks it and sets the player's movement lock to Action;
            // "fc lock" then releases that lock.
            Expect("/hb fc", "Freecam switched on!");
            Assert.True(cam._freecam && cam._freecamLock);
            Assert.Equal(MovementLockType.Action, P._pMove._movementLockType);
            Expect("/hb fc lock", "Freecam Movement lock switched off!");
            Assert.Equal(MovementLockType.None, P._pMove._movementLockType);
            // The message names the axis after the toggle, so an old value of true switches it to
            // camera.
            Expect("/hb fc axis", "Freecam move axis switched to " + (axis ? "camera" : "world") + "!");
            // 0.5 is raised to 1.00.
            Expect("/hb fc speed 0.5", "Freecam move speed is 1.00!");
            Expect("/hb freecam", "Freecam switched off!");
            Assert.False(cam._freecam);
        }
        finally
        {
            // FreecamOff runs even when an assert failed mid-test, then the component, axis and
            // movement lock are put back.
            EngineHost.Invoke(cam.FreecamOff);
            (cam.enabled, cam._freecamAxis, P._pMove._movementLockType) = (enabled, axis, MovementLockType.None);
        }
    }

    [Fact]
    public void Show_PlaysTheShowEmoteForTheItemAndRepeatsIt()
    {
        Assert.Contains("[GameLogic] Player1 shows off Rock!", game.Type("/hb show Rock"));
        // Without an item name, the last item shown is used again.
        Assert.Contains("[GameLogic] Player1 shows off Rock!", game.Type("/hb show"));
    }

    [Fact]
    public void Fog_TogglesNoFog()
    {
        // Toggled twice so the fog ends as it started.
        Expect("/hb fog", "NoFog is now on!");
        Assert.False(RenderSettings.fog);
        Expect("/hb fog", "NoFog is now off!");
        Assert.True(RenderSettings.fog);
    }

    [Fact]
    public void Jiggle_PrintsAndSetsAPartsProperties()
    {
        // The stiffness entry is fetched directly so its value can be checked and put back.
        JigglerCfg.TryGetEntry(Jiggle.Boob, BoneProp.Stiffness, out ConfigEntry<float> stiff);
        float old = stiff.Value;
        try
        {
            // "tits" and "boob" both name the same part; the message echoes whatever name was
            // typed.
            Expect("/hb jiggle tits", $"tits: Stiff: {old:N2}, Elast: ");
            // "s" selects stiffness; 2 is clamped to 1.00.
            Expect("/hb jiggle boob s 2", $"boob: s: {old:N2} => 1.00");
            Assert.Equal(1f, stiff.Value);
            Expect("/hb jiggle reload", "Reloaded JiggleSettings.cfg file!");
        }
        finally { game.Type($"/hb jiggle boob s {old}"); }
    }

    [Fact]
    public void Tail_PrintsAndSetsTheTailMode()
    {
        CharDisplayManager man = CharDisplayManager._local;
        // The current mode is saved and typed back in the finally block.
        TailMode mode = man.GetTailMode();
        try
        {
            Expect("/hb tail", $"TailMode is currently: {mode}");
            // "tailmode" and "capetailmode" are other names for the tail command.
            Expect("/hb tailmode up", "TailMode set to: Up");
            Expect("/hb capetailmode down", "TailMode set to: Down");
            Assert.Equal(TailMode.Down, man.GetTailMode());
        }
        finally { game.Type($"/hb tail {mode}"); }
    }

    [Fact]
    public void Reload_ReloadsChangedFoldersAndWithForceEverything()
    {
        // Folder of the test dye in the installed plugin's content files.
        string folder = Path.Combine(GameFixture.Root, "BepInEx", "plugins", GameLauncher.PluginFolder, "HomebreweryFiles", "Dye", "Homebrewery_Dye_Test");
        string param = Path.Combine(folder, "param.txthb"), text = File.ReadAllText(param);
        // Rewrites the dye's hue in its param file and sets the folder's write and access times,
        // which decides whether a plain reload sees the folder as changed.
        void Edit(float hue, DateTime folderTime)
        {
            File.WriteAllText(param, text.Replace("\"_hue\": 0.0", $"\"_hue\": {hue}"));
            Directory.SetLastWriteTime(folder, folderTime);
            Directory.SetLastAccessTime(folder, folderTime);
        }
        try
        {
            // With an old folder time, a plain reload skips the folder and the hue stays 0 even
            // though the file changed.
            Edit(20f, new DateTime(2001, 1, 1));
            Expect("/hb reload", "Reloading changed files!");
            Assert.Equal(0f, TestDye.Hue);
            // With a folder time in the future, the folder counts as changed and the hue reaches
            // 20 within the limit given to RunUntil.
            Edit(20f, DateTime.Now.AddMinutes(1));
            game.Type("/hb reload");
            Assert.True(EngineHost.RunUntil(() => TestDye.Hue == 20f, 300));
            // "force" reloads the folder even with an old time.
            Edit(30f, new DateTime(2001, 1, 1));
            Expect("/hb reload force", "Reloading all files!");
            Assert.True(EngineHost.RunUntil(() => TestDye.Hue == 30f, 300));
        }
        finally
        {
            // Restores the file text and forces a reload so the dye's hue is 0 again for later
            // tests.
            File.WriteAllText(param, text);
            game.Type("/hb reload force");
            EngineHost.RunUntil(() => TestDye.Hue == 0f, 300);
        }
    }

    [Fact]
    public void Shadow_TogglesTheOverrideAndSetsItsMultiplier()
    {
        bool on = MainConfig._current._overrideShadowScale.Value;
        Expect("/hb shadow", $"Override Character Shadow Scale is now {OnOff(!on)}!");
        // 5 is clamped to 2.
        Expect("/hb shadow 5", "Character Shadow Scale multiplier is now 2");
        Assert.Equal(2f, MainConfig._current._shadowScaleMult.Value);
    }

    [Fact]
    public void Time_SetsTheClockAndTheCycle()
    {
        GameWorldManager world = GameWorldManager._current;
        var saved = (world._dayNightCycleInterval, world._clockSetting, world._timeDisplay, world._worldTime);
        try
        {
            // "9pm" sets PM, 9 and night; a bare "7" is read as 7am and sets day.
            Expect("/hb time 9pm", "Time set to 9pm!");
            Assert.Equal((ClockSetting._PM, 9, WorldTime._NIGHT), (world._clockSetting, world._timeDisplay, world._worldTime));
            Expect("/hb time 7", "Time set to 7am!");
            Assert.Equal((ClockSetting._AM, WorldTime._DAY), (world._clockSetting, world._worldTime));
            game.Type("/hb time stop");
            // "stop" freezes the cycle by setting its interval to 0.
            Assert.Equal(0f, world._dayNightCycleInterval);
        }
        finally { (world._dayNightCycleInterval, world._clockSetting, world._timeDisplay, world._worldTime) = saved; }
    }

    [Fact]
    public void Weather_TogglesForcesAndResumesTheMapsWeather()
    {
        MapInstance map = P._playerMapInstance;
        var saved = (map._mapVisuals._weatherParticleSystem, map._mapVisuals._chanceForWeather, map._isWeatherEnabled, map._currentWeatherIntervalBuffer);
        GameObject rain = new("_weather");
        try
        {
            // With no particle system the map counts as having no weather.
            map._mapVisuals._weatherParticleSystem = null;
            Expect("/hb weather", "<color=#FF0000>This map does not have Weather!</color>");
            (map._mapVisuals._weatherParticleSystem, map._mapVisuals._chanceForWeather, map._isWeatherEnabled) = (rain.AddComponent<ParticleSystem>(), 0.5f, false);
            Expect("/hb weather on", "Weather forced on (Cycle stopped)");
            Assert.True(map._isWeatherEnabled && map._mapVisuals._weatherParticleSystem.isPlaying);
            // A bare "/hb weather" toggles the current state; "reset" resumes the cycle and clears
            // its interval buffer.
            Expect("/hb weather", "Toggled Weather Off (Cycle stopped)");
            Expect("/hb weather reset", "Weather cycle resumed");
            Assert.Equal(0f, map._currentWeatherIntervalBuffer);
        }
        finally
        {
            (map._mapVisuals._weatherParticleSystem, map._mapVisuals._chanceForWeather, map._isWeatherEnabled, map._currentWeatherIntervalBuffer) = saved;
            // Destroys the temporary weather object after the map's own fields are put back.
            EngineHost.Invoke(() => UnityEngine.Object.Destroy(rain));
        }
    }

    [Theory]
    [InlineData("/hb time day")]
    [InlineData("/hb weather off")]
    public void HostOnlyCommandsAreRefusedToAClient(string line)
    {
        GameWorldManager world = GameWorldManager._current;
        var saved = (world._timeDisplay, P._playerMapInstance._currentWeatherIntervalBuffer);
        // With the server inactive the game acts as a client, and both commands must refuse and
        // leave time and weather unchanged.
        NetworkServer.active = false;
        try
        {
            // The message names the subcommand, the second word of the line.
            Expect(line, $"<color=#FF0000>/hb {line.Split(' ')[1]} can only be used by the host.</color>");
            Assert.Equal(saved, (world._timeDisplay, P._playerMapInstance._currentWeatherIntervalBuffer));
        }
        finally { NetworkServer.active = true; }
    }

    [Theory]
    [InlineData("/hb fx", "No Effect specified!", null)]
    [InlineData("/hb effects nope", "Invalid Effect Name: nope", null)]
    [InlineData("/hb scale wat", "Unrecognised slider name!", null)]
    [InlineData("/hb scale butt x", "Couldn't parse endpoint value!", null)]
    [InlineData("/hb scale butt 9999", "Endpoint value is outside of butt scales limits!", null)]
    [InlineData("/hb mylimits", "No Race specified!", "mylimits")]
    [InlineData("/hb mylimits elf butt", "Unrecognised race name!", null)]
    [InlineData("/hb mylimits me butt min", "No value given!", null)]
    [InlineData("/hb mylimits me butt max x", "Couldn't parse value!", null)]
    [InlineData("/hb look", "No State specified!", "look")]
    [InlineData("/hb food lots", "Argument not recognised!", "food")]
    [InlineData("/hb testdye lots", "Argument not recognised!", "testdye")]
    [InlineData("/hb tail sideways", "Argument not recognised!", "tail")]
    [InlineData("/hb cam sideways", "Argument not recognised!", "cam")]
    [InlineData("/hb cam far x", "Value could not be parsed!", null)]
    [InlineData("/hb cam key in nokey", "Nokey is not a KeyCode!", null)]
    [InlineData("/hb jiggle elbow", "Unrecognised body part name!", null)]
    [InlineData("/hb jiggle boob s x", "Couldn't parse value!", null)]
    [InlineData("/hb call craig", "Contact unavailable!", null)]
    [InlineData("/hb show nothinglikethis", "No matching item found!", null)]
    [InlineData("/hb time", "No argument given!", "time")]
    [InlineData("/hb time xpm", "Argument not recognised!", null)]
    public void BadArgumentsPrintAnErrorAndAFalseReturnPrintsTheHelp(string line, string error, string? help)
    {
        // Every error prints in red to the chat.
        string output = Expect(line, $"<color=#FF0000>{error}</color>");
        // With no help expected, the output must hold no " - ", which only help lines contain;
        // otherwise the command's own help line must follow the error.
        if (help == null) Assert.DoesNotContain(" - ", output);
        else Assert.Contains($"[Chat] /hb {help} - ", output);
    }
}
