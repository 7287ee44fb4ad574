/*
 * Drives the plugin's components through the running game one frame at a time, then checks what
 * the player, camera, dialogs, shop and loaders show afterwards. Each test feeds input as
 * synthetic keys, scrolls, axis values, button presses or typed chat commands, advances frames,
 * and asserts on game state. All tests in the "Game" collection share one fixture and run one
 * after another, so every test restores what it changes through a finally block or a disposable
 * config override. The Phone tests follow Phone's Ctrl+P check, its -600 void line and its
 * call-overlay toggle. The mesh test follows MeshObjManager's rule of one assignment per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using Homebrewery.Code;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using Homebrewery.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Homebrewery.Tests;

/// <summary>The plugin's components and per-frame work, driven by keys, clicks, chat lines and frames.</summary>
[Collection("Game")]
public sealed class ComponentTests(GameFixture game)
{
    /// <summary>
    /// These shorthands read the live singletons on every access instead of caching them, so they
    /// follow whichever player, model or config instance is current when a test runs.
    /// </summary>
    private static Player Me => Player._mainPlayer;
    private static PlayerRaceModel Model => Me._pVisual._playerRaceModel;
    private static CharDisplayManager Display => Model.GetComponent<CharDisplayManager>();
    private static MainConfig Cfg => MainConfig._current;
    private static string Prompt => ErrorPromptTextManager.current._errorPromptText;

    /// <summary>
    /// Run wraps a call in EngineHost.Invoke and is used for game methods such as dialog, menu and
    /// equipment calls, while plain field writes are made directly. Frames advances the game by
    /// count frames, one by default.
    /// </summary>
    private static void Run(Action action) => EngineHost.Invoke(action);
    private static void Frames(int count = 1) => GameLauncher.Frames(count);

    /// <summary>A key pressed and let go, a modifier held around it.</summary>
    private static void Press(KeyCode key, KeyCode modifier = KeyCode.None)
    {
        // The modifier stays down for the whole one-frame hold of the key, so a combined check
        // such as Ctrl+P sees both keys in the same frame. The extra frame at the end lets the
        // release settle before the caller asserts.
        if (modifier != KeyCode.None) Input.SetKey(modifier, true);
        Hold(key, 1);
        if (modifier != KeyCode.None) Input.SetKey(modifier, false);
        Frames();
    }

    /// <summary>
    /// The key is held for exactly the given number of frames, then released for one more frame, so
    /// per-frame movement or zoom builds up over the held frames only.
    /// </summary>
    private static void Hold(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Frames(frames);
        Input.SetKey(key, false);
        Frames();
    }

    /// <summary>
    /// Compares floats within a tolerance of 0.01 by default, for values built up over frames where
    /// exact equality would fail on rounding.
    /// </summary>
    private static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    /// <summary>
    /// The scroll amount is applied for a single frame.
    /// </summary>
    private static void Scroll(float amount)
    {
        Input.Scroll(amount);
        Frames();
    }

    /// <summary>Sets a config value until disposed.</summary>
    private static IDisposable Set<T>(ConfigEntry<T> entry, T value)
    {
        // The current value is remembered before the new one is written. Disposing the returned
        // Undo writes the old value back, so a using block bounds the override even when an
        // assertion inside it throws.
        T old = entry.Value;
        entry.Value = value;
        return new Undo(() => entry.Value = old);
    }

    /// <summary>
    /// Runs the stored action on every Dispose, so disposing twice restores twice.
    /// </summary>
    private sealed class Undo(Action undo) : IDisposable
    {
        public void Dispose() => undo();
    }

    /// <summary>
    /// Only active selection buttons count, so Captions lists the current dialog page's options in
    /// button order.
    /// </summary>
    private static Button[] Buttons => DialogManager._current._selectionButtons.Where(b => b.gameObject.activeSelf).ToArray();
    private static string[] Captions => Buttons.Select(b => b.GetComponentInChildren<Text>().text).ToArray();

    private static void Click(string caption)
    {
        // A caption is matched by its ending, and First throws when no active button matches,
        // which fails the test at the click itself.
        Run(() => Buttons.First(b => b.GetComponentInChildren<Text>().text.EndsWith(caption)).Press());
        // Three frames let the press take effect, such as a new dialog page or an opened window,
        // before the caller asserts.
        Frames(3);
    }

    private static void Talk(string npc)
    {
        // GameObject.Find returns null for a missing or inactive object, and the following
        // GetComponentInChildren call would then throw. The NPC's own scripted dialog is started
        // directly, without walking up to it.
        DialogTrigger trigger = GameObject.Find(npc).GetComponentInChildren<DialogTrigger>();
        Run(() => trigger.BeginDialog(trigger._scriptDialogData));
        Frames(2);
    }

    private static void CloseDialog()
    {
        // Ending the dialog and waiting two frames lets components that watch the dialog state,
        // such as Phone's call overlay, see it closed.
        Run(() => DialogManager._current.End_Dialog());
        Frames(2);
    }

    // HB's own Update

    [Fact]
    public void LeftAltXTurnsTheHotkeysOffAndOnAndFoodDigestsWhileOn()
    {
        try
        {
            // Alt+X flips HB._hotkeysOn. While hotkeys are off, 60 frames leave a food level of 1
            // untouched.
            Press(KeyCode.X, KeyCode.LeftAlt);
            Assert.False(HB._hotkeysOn);
            Assert.Contains("Toggled hotkeysOn to False", game.Lines());
            HB._foodLevel = 1f;
            Frames(60);
            Assert.Equal(1f, HB._foodLevel);

            Press(KeyCode.X, KeyCode.LeftAlt);
            Assert.True(HB._hotkeysOn);
            HB._foodLevel = 1f;
            Frames(60);
            // With hotkeys on, 60 frames take 1 divided by the digest-rate setting off the food
            // level. A rate of 100, for example, goes from 1 to 0.99, and the check allows 1e-4.
            Near(1f - 1f / Cfg._foodDigestRate.Value, HB._foodLevel, 1e-4f);
        }
        finally
        {
            // Hotkeys are left on and food empty whatever the outcome, so later tests start from
            // the same state.
            HB._hotkeysOn = true;
            HB._foodLevel = 0f;
        }
    }

    [Fact]
    public void SlashOpensTheChatWithASlashTypedUnlessSwitchedOff()
    {
        ChatBehaviour chat = ChatBehaviour._current;
        InputField input = chat._chatAssets._chatInput;
        try
        {
            // With the shortcut setting off, Slash must not focus the chat input. The using block
            // restores the setting right after the press.
            using (Set(Cfg._slashShortcut, false)) Press(KeyCode.Slash);
            Assert.False(input.isFocused);

            // With the setting on, Slash focuses the input, prefills a single slash and plays the
            // focus sound.
            Press(KeyCode.Slash);
            Assert.True(chat._focusedInChat);
            Assert.True(input.isFocused);
            Assert.Equal("/", input.text);
            Assert.Contains(chat._focusInputSfx, chat.aSrc.playedClips);
        }
        finally
        {
            // Sending an empty message and deactivating the field takes the player out of chat.
            // Phone.Update, for one, returns early while _inChat is set, so leaving chat focused
            // would silence later key tests.
            Run(() => chat.Send_ChatMessage(""));
            input.DeactivateInputField();
            Frames(10);
        }
    }

    [Fact]
    public void CharacterSelectKeysChangeThePreviewsEyesAndMouth()
    {
        MainMenuManager menu = MainMenuManager._current;
        // Opening character select builds the preview model, which must carry a CharDisplayManager
        // before the keys are tried.
        Run(() => menu.Set_MenuCondition(MainMenuCondition.CharacterSelect));
        Frames(2);
        try
        {
            PlayerRaceModel preview = menu._characterSelectManager._setRaceModelED._playerRaceModel;
            Assert.NotNull(preview.GetComponent<CharDisplayManager>());
            (KeyCode key, EyeCondition eyes)[] keys = [(KeyCode.W, EyeCondition.Blink), (KeyCode.S, EyeCondition.Lookaway), (KeyCode.A, EyeCondition.Lookleft),
                (KeyCode.D, EyeCondition.Lookright), (KeyCode.E, EyeCondition.Stunned), (KeyCode.Q, EyeCondition.Tired), (KeyCode.R, EyeCondition.Dead)];
            // Each key sets one eye condition on the preview, and F opens the mouth.
            foreach ((KeyCode key, EyeCondition eyes) in keys)
            {
                Press(key);
                Assert.Equal(eyes, preview._currentEyeCondition);
            }
            Press(KeyCode.F);
            Assert.Equal(MouthCondition.Open, preview._currentMouthCondition);
        }
        finally
        {
            Run(() => menu.Set_MenuCondition(MainMenuCondition.Inactive));
            Frames(2);
        }
    }

    // WakeUpCall

    [Fact]
    public void WakeUpCallSetsUpAJoiningPlayerWithTheOthersLimitsThenGoes()
    {
        Player other = null;
        // Lowers the Imp height maximum for other players to 5 while the joining player is set up.
        // Index 13 of GetAllLimits is expected to carry that value.
        using (Set(ConfigManager._othersLimitsBinds[RaceType.Imp][CondType.Height][MinMax.Max], 5f))
        {
            try
            {
                other = GameHost.SpawnRemotePlayer("Visitor", "76561198000000077");
                Frames(2);
                CharDisplayManager display = other._pVisual._playerRaceModel.GetComponent<CharDisplayManager>();
                // WakeUpCall is expected to be gone once it has set up the remote player. It
                // leaves a CondEffectManager behind, but no CameraDX, and the display is marked as
                // not the main player and as having a save file.
                Assert.Null(other.GetComponent<WakeUpCall>());
                Assert.NotNull(other.GetComponent<CondEffectManager>());
                Assert.Null(other.GetComponent<CameraDX>());
                Assert.False(display._isMainPlayer);
                Assert.True(display._hasSaveFile);
                Assert.Equal(5f, display.GetAllLimits()[13]);
                // The player is expected to be registered in HB._players under its network id.
                Assert.Same(other, HB._players[other.netIdentity.netId]);
                Assert.Contains(game.Lines(), l => l.StartsWith("WakeUpCall for: _player(Visitor)"));
            }
            finally
            {
                // Unity's bool conversion is false both when spawning failed and when the object
                // was already destroyed, so removal only runs on a live player.
                if (other) GameHost.RemoveRemotePlayer(other);
                Frames();
            }
        }
    }
    // CameraDX

    private static KeyCode Pad(GamepadButton button) => KeyCode.JoystickButton0 + (int)button;

    /// <summary>Runs a camera test with CameraDX on, putting the camera back after.</summary>
    private void WithCamera(Action test)
    {
        // The rig's follow target and position offset are recorded before CameraDX is switched on.
        // The finally block puts them back along with zero rotation and a 10-unit collision
        // distance.
        CameraFunction rig = CameraFunction._current;
        (Transform follow, Vector3 adjust) = (rig._CameraFollowObj, rig.positionAdjust);
        game.Type("/hb cam on");
        try
        {
            test();
        }
        finally
        {
            // /hb fc toggles freecam, so it is typed only when freecam is still on.
            if (CameraDX._current._freecam) game.Type("/hb fc");
            game.Type("/hb cam off");
            (rig._CameraFollowObj, rig.positionAdjust, rig._RotX, rig._RotY) = (follow, adjust, 0f, 0f);
            CameraCollision._current._maxDistance = 10f;
            Frames(2);
        }
    }

    [Fact]
    public void CameraZoomsByScrollDpadAndExtraKeysWithinItsBoundsHidingThePlayerAtTheNearest() => WithCamera(() =>
    {
        CameraCollision camera = CameraCollision._current;
        using IDisposable keys = Set(Cfg._cameraDX_ExtraKeys, true);
        // A large scroll in either direction pins the distance at the configured maximum or
        // minimum zoom. At the minimum, the player model is hidden.
        Scroll(100f);
        Assert.Equal(Cfg._cameraDX_MaxZoom.Value, camera._maxDistance);
        Scroll(-100f);
        Assert.Equal(Cfg._cameraDX_MinZoom.Value, camera._maxDistance);
        Assert.False(Me._pVisual._raceModelRenderMod.activeSelf);

        // One scroll notch moves the distance up from the minimum by a tenth of the zoom step, so
        // a minimum of 1 with a step of 2 gives 1.2. The model shows again at that distance.
        Scroll(1f);
        Near(Cfg._cameraDX_MinZoom.Value + 0.1f * Cfg._cameraDX_ZoomStep.Value, camera._maxDistance);
        Assert.True(Me._pVisual._raceModelRenderMod.activeSelf);
        float at = camera._maxDistance;
        // Thirty frames of D-pad down add half the zoom speed. Fifteen frames of the zoom-in key
        // then take a quarter back off, and fifteen of zoom-out add it again, which fits a rate of
        // ZoomSpeed per sixty frames of input.
        Hold(Pad(GamepadButton.DPadDown), 30);
        Near(at + 0.5f * Cfg._cameraDX_ZoomSpeed.Value, camera._maxDistance);
        Hold(Controls._zoomIn, 15);
        Near(at + 0.25f * Cfg._cameraDX_ZoomSpeed.Value, camera._maxDistance);
        Hold(Controls._zoomOut, 15);
        Near(at + 0.5f * Cfg._cameraDX_ZoomSpeed.Value, camera._maxDistance);

        // With AlwaysShowPlayer on, the model stays visible even at the minimum distance.
        using (Set(Cfg._cameraDX_AlwaysShowPlayer, true))
        {
            Scroll(-100f);
            Assert.True(Me._pVisual._raceModelRenderMod.activeSelf);
        }
    });

    [Fact]
    public void CameraIsPulledInByTheGroundUnlessCollisionIsIgnored() => WithCamera(() =>
    {
        CameraCollision camera = CameraCollision._current;
        // A one-frame pitch through Mouse Y is expected to bring the distance down to the
        // collision minimum. Once collision is ignored, the distance returns to _maxDistance
        // within a frame.
        Input.SetAxis("Mouse Y", 30f);
        Frames();
        Input.SetAxis("Mouse Y", 0f);
        Frames();
        Assert.Equal(camera.minDistance, camera._distance);
        using (Set(Cfg._cameraDX_IgnoreCollision, true))
        {
            Frames();
            Assert.Equal(camera._maxDistance, camera._distance);
        }
    });

    [Fact]
    public void FreecamFliesTheCameraAlongItsViewOrTheWorldAxesWhileThePlayerIsLocked() => WithCamera(() =>
    {
        using IDisposable speed = Set(Cfg._freecam_Speed, 40f);
        // Entering freecam puts an Action lock on the player, so W moves only the camera.
        game.Type("/hb fc");
        Transform cam = CameraFunction._current._CameraFollowObj;
        Vector3 player = Me.transform.position;
        Assert.Equal(MovementLockType.Action, Me._pMove._movementLockType);

        Vector3 from = cam.position;
        // At speed 40, thirty frames of W move the camera 20 units along z, which is 40 per sixty
        // frames, while the player stays where it was.
        Hold(KeyCode.W, 30);
        Near(20f, cam.position.z - from.z);
        Assert.Equal(player, Me.transform.position);

        // After a 90-degree turn through Mouse X and a speed doubled to 80, the same thirty frames
        // move the camera 40 units along x, so movement follows the view.
        Input.SetAxis("Mouse X", 90f);
        Frames();
        Input.SetAxis("Mouse X", 0f);
        game.Type("/hb fc speed 80");
        from = cam.position;
        Hold(KeyCode.W, 30);
        Near(40f, cam.position.x - from.x);
        // /hb fc axis switches to world axes, so W moves along z again whatever the view. The
        // second call switches it back.
        game.Type("/hb fc axis");
        from = cam.position;
        Hold(KeyCode.W, 30);
        Near(40f, cam.position.z - from.z);
        game.Type("/hb fc axis");

        // /hb fc lock releases the player's lock to None, and W then leaves the camera where it
        // was. The final /hb fc leaves freecam.
        game.Type("/hb fc lock");
        Assert.Equal(MovementLockType.None, Me._pMove._movementLockType);
        from = cam.position;
        Hold(KeyCode.W, 30);
        Near(0f, (cam.position - from).magnitude);
        game.Type("/hb fc");
        Assert.False(CameraDX._current._freecam);
    });

    [Fact]
    public void CameraOverridesTheFarClipAndCanOrbitTheHead() => WithCamera(() =>
    {
        CameraFunction rig = CameraFunction._current;
        float far = rig._mainCamera.farClipPlane;
        try
        {
            // With the override on, both the main and UI cameras take the configured far clip
            // value within a frame.
            using (Set(Cfg._cameraDX_OverrideFarClipPlane, true))
            using (Set(Cfg._cameraDX_OverrideFarClipPlane_Value, 1234f))
            {
                Frames();
                Assert.Equal(1234f, rig._mainCamera.farClipPlane);
                Assert.Equal(1234f, rig._UICamera.farClipPlane);
            }
            // With head orbit on, the follow target becomes a CameraDXObject that copies the head
            // bone's rotation. The vertical offset is 0.45 plus half of the armature's height
            // scale above 1, so 0.95 at scale 2.
            using (Set(Cfg._cameraDX_CameraOrbitsHead, true))
            {
                Frames();
                Assert.Equal("CameraDXObject", rig._CameraFollowObj.name);
                Assert.Equal(Model._headBoneTransform.rotation, rig._CameraFollowObj.rotation);
                Near(0.45f + 0.5f * (Model._armatureTransform.localScale.y - 1f), rig.positionAdjust.y);
                // Toggling freecam twice, and then the head option twice, must both leave that
                // same offset in place.
                game.Type("/hb fc");
                game.Type("/hb fc");
                Frames();
                Near(0.45f + 0.5f * (Model._armatureTransform.localScale.y - 1f), rig.positionAdjust.y);
                game.Type("/hb cam head");
                game.Type("/hb cam head");
                Frames();
                Near(0.45f + 0.5f * (Model._armatureTransform.localScale.y - 1f), rig.positionAdjust.y);
            }
        }
        finally
        {
            // The two cameras share the single recorded far clip value on restore.
            rig._mainCamera.farClipPlane = rig._UICamera.farClipPlane = far;
        }
    });
    // CondEffectManager and Cond

    private static CondEffectManager Effects => Me.GetComponent<CondEffectManager>();

    /// <summary>Runs an effects test, then ends every effect and puts the player's looks, health, pose and zone back.</summary>
    private static void WithEffects(Action test)
    {
        // Looks, depth and position are captured before the test. The finally block sets a safe
        // zone, removes every effect, resends the looks and clears conditions, health, death,
        // velocity and pose, so each effects test starts from the same player.
        PlayerAppearanceStruct looks = Me._pVisual._playerAppearanceStruct;
        float depth = Display.GetDepth();
        Vector3 at = Me.transform.position;
        try
        {
            test();
        }
        finally
        {
            Me.Network_playerZoneType = ZoneType.Safe;
            Run(Effects.RemoveEvery);
            Run(() => Me._pVisual.Cmd_SendNew_PlayerAppearanceStruct(looks));
            // GetDepth returns a reference, so assigning to the call writes the saved depth back.
            Display.GetDepth() = depth;
            Me._statusEntity._conditions.Clear();
            Me._statusEntity._currentHealth = 100;
            (Me._isDead, Me._pMove._velocity, Me.transform.position, Me.transform.rotation) = (false, Vector3.zero, at, Quaternion.identity);
            ErrorPromptTextManager.current._errorPromptText = "";
            Frames(2);
        }
    }

    [Fact]
    public void TimedEffectsTickUntilTheyEndAndAllEndOnDeath() => WithEffects(() =>
    {
        float speed = Me._pMove._movSpeed;
        // The command replies with its duration and power, and at power 1 the speed effect doubles
        // movement speed.
        Assert.Contains("Applying Speed for 1s at 1 power!", game.Type("/hb fx speed 1 1"));
        Assert.Equal(2f * speed, Me._pMove._movSpeed);
        // After 60 frames the speed effect has run out and the spin has turned the player about 60
        // degrees, within 3. Ten more frames leave the rotation unchanged, so the spin has ended
        // too.
        game.Type("/hb fx spin 1 60");
        Frames(60);
        Assert.Equal(speed, Me._pMove._movSpeed);
        float turned = Me.transform.rotation.eulerAngles.y;
        Near(60f, turned, 3f);
        Frames(10);
        Assert.Equal(turned, Me.transform.rotation.eulerAngles.y);

        game.Type("/hb fx speed 30 1");
        // Death ends every effect at once, so a freshly applied speed effect is gone right after
        // Player_OnDeath.
        Run(Me.Player_OnDeath);
        Assert.Equal(speed, Me._pMove._movSpeed);
    });

    [Fact]
    public void TheEffectsListHoldsTwentyAtMost() => WithEffects(() =>
    {
        // Twenty hunger effects fill the list, so the next effect is refused with a prompt and
        // leaves the speed unchanged.
        for (int i = 0; i < 20; i++) game.Type("/hb fx hunger 30");
        float speed = Me._pMove._movSpeed;
        game.Type("/hb fx speed 30 1");
        Assert.Equal("Condition Effects list is full!", Prompt);
        Assert.Equal(speed, Me._pMove._movSpeed);
    });

    [Fact]
    public void SafeZoneOnlyEffectsNeedASafeZoneAndEndOnLeavingIt() => WithEffects(() =>
    {
        float speed = Me._pMove._movSpeed;
        // In a Field zone the speed effect is refused. Applied in a Safe zone, it ends by the next
        // frame after the zone changes back to Field.
        Me.Network_playerZoneType = ZoneType.Field;
        game.Type("/hb fx speed 30 1");
        Assert.Equal("Condition is for Safe Zones Only!", Prompt);
        Assert.Equal(speed, Me._pMove._movSpeed);

        Me.Network_playerZoneType = ZoneType.Safe;
        game.Type("/hb fx speed 30 1");
        Assert.Equal(2f * speed, Me._pMove._movSpeed);
        Me.Network_playerZoneType = ZoneType.Field;
        Frames();
        Assert.Equal(speed, Me._pMove._movSpeed);
    });

    [Fact]
    public void EffectGroupsChangeThePlayerAsTheirNamesSay() => WithEffects(() =>
    {
        PlayerMove move = Me._pMove;
        StatusEntity status = Me._statusEntity;
        PlayerRaceModel model = Model;
        bool Has(ScriptableStatusCondition condition) => status._conditions.Any(c => c.condition == condition);
        // Each check types its command inside the lambda and then tests the player. The != null
        // comparisons only make the command run before the condition is read.
        void Fx(string effect, Func<bool> changed) => Assert.True(changed(), effect + " did not change the player");

        // Expects health to read 97 after damage with an argument of 3.
        Fx("damage", () => game.Type("/hb fx damage 0 3") != null && status._currentHealth == 97);
        Fx("gash", () => game.Type("/hb fx gash") != null && Has(Cond._bleed));
        Fx("cold", () => game.Type("/hb fx cold") != null && Has(Cond._cold));
        Fx("spicy", () => game.Type("/hb fx spicy") != null && Has(Cond._burn));
        Fx("poison", () => game.Type("/hb fx poison") != null && Has(Cond._poison));
        // The gravity scale is compared with three times, and the jump force with twice, the
        // player's default values.
        Fx("gravity", () => game.Type("/hb fx gravity 5 3") != null && move.gravityScale == 3f * move.defaultGravScale);
        Fx("jump", () => game.Type("/hb fx jump 5 2") != null && move._jumpForce == 2f * move._standardJumpForce);
        Fx("knockback", () => game.Type("/hb fx knockback 0 50") != null && move._velocity.y > 0f);
        Fx("fallforwards", () => game.Type("/hb fx fallforwards") != null && Me.transform.rotation.eulerAngles.x > 80f);
        // dance makes the player send /dance, so the typed command's output carries that chat line
        // under the player's nickname.
        Fx("dance", () => game.Type("/hb fx dance").Contains("[Chat] " + Me._nickname + ": /dance"));
        Fx("drunk", () => game.Type("/hb fx drunk 5 20") != null && Effects._drunkness == 20f);
        Fx("sober", () => game.Type("/hb fx sober") != null && Effects._drunkness == 0f);
        float roll = Me.transform.rotation.eulerAngles.z;
        Fx("roll", () => game.Type("/hb fx roll 5 90") != null && Me.transform.rotation.eulerAngles.z != roll);
        Fx("hunger", () => game.Type("/hb fx hunger 5") != null && Effects._hunger);
        Fx("belly", () => game.Type("/hb fx belly 5 1") != null && model._bellyWeight >= 5f);
        Fx("torso", () => game.Type("/hb fx torso 5 1") != null && model._torsoWeight > 0f && Me._pVisual._playerRaceModel._equipDisplay._armorBodyMesh.GetBlendShapeWeight(2) == model._torsoWeight);
        Fx("height", () => game.Type("/hb fx height 5 100") != null && model._armatureTransform.localScale.y > 1.2f);
        Fx("depth", () => game.Type("/hb fx depth 5 100") != null && model._armatureTransform.localScale.z > model._armatureTransform.localScale.x);
        // The chest effects are tried with a Leather Top equipped, and the finally block unequips
        // it and removes it from the inventory again.
        Me._pInventory.Add_Item(new ItemData { _itemName = "Leather Top", _quantity = 1 }, false);
        Run(() => Me._pEquipment.Cmd_EquipItem(new ItemData { _itemName = "Leather Top", _quantity = 1 }));
        Frames(2);
        try
        {
            Fx("boobson", () => game.Type("/hb fx boobson") != null && model._displayBoobs);
            Fx("chestbinded", () => game.Type("/hb fx chestbinded") != null && !model._displayBoobs);
        }
        finally
        {
            Run(() => Me._pEquipment.Init_UnEquipItem(new ItemData { _itemName = "Leather Top", _quantity = 1 }));
            Me._pInventory.Remove_Item("Leather Top", 1);
        }
        // The rainbow effects push the hair or skin hue to 9 or more, and each hairwash is checked
        // against the hue stored in the player's appearance.
        Fx("rainbowhair", () => game.Type("/hb fx rainbowhair") != null && model._setHairColorProfile._hue >= 9f);
        Fx("hairwash", () => game.Type("/hb fx hairwash") != null && model._setHairColorProfile._hue == Me._pVisual._playerAppearanceStruct._hairStyleHue);
        float SkinHue() => model._baseArmMesh.sharedMaterials[model._scriptablePlayerRace._armMaterialIndex].GetFloat(PlayerRaceModel._HUE);
        Fx("rainbowfur", () => game.Type("/hb fx rainbowfur") != null && SkinHue() >= 9f);
        Fx("hairwash", () => game.Type("/hb fx hairwash") != null && SkinHue() == Me._pVisual._playerAppearanceStruct._bodyColorHue);
        Fx("invisible", () => game.Type("/hb fx invisible 5") != null && !Me._pVisual._raceModelRenderMod.activeSelf);
        Fx("eyesup", () => game.Type("/hb fx eyesup 5") != null && model._currentEyeCondition == EyeCondition.Up);
        Fx("mouthopen", () => game.Type("/hb fx mouthopen 5") != null && model._currentMouthCondition == MouthCondition.Open);
        // clear is expected to undo gravity, hunger and invisibility in one go.
        Fx("clear", () => game.Type("/hb fx clear") != null && move.gravityScale == move.defaultGravScale && !Effects._hunger && Me._pVisual._raceModelRenderMod.activeSelf);
    });

    [Fact]
    public void BodyShapeEffectsStopAtTheLimitsAndAreSavedWhenSoSet() => WithEffects(() =>
    {
        PlayerAppearance_Profile profile = ProfileDataManager._current._characterFile._appearanceProfile;
        // Reads the saved belly weight and your own belly maximum for the player's race before any
        // change.
        float belly = profile._bellyWeight, max = ConfigManager._yourLimitsBinds[Display._race][CondType.Belly][MinMax.Max].Value;
        try
        {
            // Without saving, a large growth stops at the race maximum within 30 frames, and the
            // saved profile keeps its old value.
            game.Type("/hb fx belly 0.5 100");
            Frames(30);
            Assert.Equal(max, Model._bellyWeight);
            Assert.Equal(belly, profile._bellyWeight);

            using (Set(Cfg._resizeEffectsGetSaved, true))
            {
                // With saving on, shrinking by -100 over 30 frames is expected to end at the
                // maximum minus 300, and the profile follows the model.
                game.Type("/hb fx belly 0.5 -100");
                Frames(30);
                Assert.Equal(max - 100f * 3, Model._bellyWeight);
                Assert.Equal(Model._bellyWeight, profile._bellyWeight);
            }
        }
        finally
        {
            // The saved belly weight is written back and saved, so the profile on disk is restored
            // too.
            profile._bellyWeight = belly;
            Run(ProfileDataManager._current.Save_ProfileData);
        }
    });
    // CharDisplayManager, JigglerPlayer and TailWagger

    [Fact]
    public void ThePlayersScaleFollowsItsLooksWithinTheLimitsAndSizesItsShadowAndSpeechBubble()
    {
        PlayerAppearanceStruct looks = Me._pVisual._playerAppearanceStruct;
        Transform armature = Model._armatureTransform, shadow = Me._pVisual._shadowProjectionObject.transform, bubble = Me._chatBehaviour._chatBubbleObject.transform;
        try
        {
            // Height weight 2 scales the armature to 2 on y. The shadow copies the armature scale,
            // and the speech bubble sits at 6.2 × 1.75 = 10.85.
            Me._pVisual._playerAppearanceStruct._heightWeight = 2f;
            Frames();
            Assert.Equal(2f, armature.localScale.y);
            Assert.Equal(armature.localScale, shadow.localScale);
            Near(6.2f * 1.75f, bubble.localPosition.y);
            // A shadow multiplier of 0.5 halves the shadow's y to 1, and with the override off the
            // shadow goes back to unit scale.
            using (Set(Cfg._shadowScaleMult, 0.5f))
            {
                Frames();
                Assert.Equal(1f, shadow.localScale.y);
            }
            using (Set(Cfg._overrideShadowScale, false))
            {
                Frames();
                Assert.Equal(Vector3.one, shadow.localScale);
            }

            // With clamping on, height 100 is held at your own configured height maximum while the
            // slider range override is on. Once the override is off, it is held at the upper end
            // of the race's own height range.
            Me._pVisual._playerAppearanceStruct._heightWeight = 100f;
            using (Set(Cfg._clampPlayerProportions, true))
            {
                using (Set(Cfg._sliderRangeOverride, true))
                {
                    Frames();
                    Assert.Equal(ConfigManager._yourLimitsBinds[Display._race][CondType.Height][MinMax.Max].Value, armature.localScale.y);
                }
                Frames();
                Assert.Equal(Model._scriptablePlayerRace._raceDisplayParams._heightRange.y, armature.localScale.y);
            }
        }
        finally
        {
            Me._pVisual._playerAppearanceStruct = looks;
            Frames();
        }
    }

    [Fact]
    public void JiggleSettingsReachTheModelsBonesAndTheTailRootIsSetEachFrame()
    {
        // Samples particle 1 of the first boob bone. Turning jiggle on applies the configured
        // stiffness, the command then sets 0.9, and turning jiggle off again brings back the
        // model's own value.
        DynamicBone.Particle boob = Model._boobDynamicBones[0].m_Particles[1];
        JigglerCfg.TryGetEntry(Jiggle.Boob, BoneProp.Stiffness, out ConfigEntry<float> stiffness);
        float own = boob.m_Stiffness, configured = stiffness.Value;
        try
        {
            Assert.Contains("Custom Jiggle is now on!", game.Type("/hb jiggle"));
            Assert.Equal(configured, boob.m_Stiffness);
            game.Type("/hb jiggle boob stiffness 0.9");
            Assert.Equal(0.9f, boob.m_Stiffness);
            game.Type("/hb jiggle");
            Assert.Equal(own, boob.m_Stiffness);
        }
        finally
        {
            // Jiggle is switched off only if it is still on, since /hb jiggle toggles it.
            if (JigglerCfg._jiggleOn.Value) game.Type("/hb jiggle");
            stiffness.Value = configured;
        }

        // Single throws unless exactly one TailWagger sits under the tail container. A tail
        // rotated 30 degrees is expected back at identity after one frame.
        Transform tail = Model._tailDisplayContainer.GetComponentsInChildren<TailWagger>().Single().transform;
        tail.localRotation = Quaternion.Euler(0f, 30f, 0f);
        Frames();
        Assert.Equal(Quaternion.identity, tail.localRotation);
    }
    // CharGenDX and VanityMirrorDX

    private static Text Label(string root, string name) => GameObject.Find(root).GetComponentsInChildren<Text>(true).Single(t => t.name == name);

    /// <summary>The index of a tail the plugin shares to this race from another one.</summary>
    private static int SharedTail(PlayerRaceModel model) => Array.FindIndex(model._cachedTails, t => t && t.transform.parent.name.Contains("byrdle_tail01"));

    [Fact]
    public void CharacterCreatorShowsPartNamesMirrorTogglesSliderRangesAndPreviewKeys()
    {
        MainMenuManager menu = MainMenuManager._current;
        CharacterCreationManager creator = menu._characterCreationManager;
        Run(() => menu.Set_MenuCondition(MainMenuCondition.CharacterCreation));
        Frames(2);
        try
        {
            // Each race model is selected in turn and must carry a CharDisplayManager afterwards.
            foreach (PlayerRaceModel race in creator._raceDisplayModels)
            {
                Run(() => creator.Select_Race(Array.IndexOf(creator._raceDisplayModels, race)));
                Frames();
                Assert.NotNull(race.GetComponent<CharDisplayManager>());
            }
            Run(() => creator.Select_Race(0));
            PlayerRaceModel model = creator._currentRaceModel;
            // Choosing the shared tail makes the label read the index followed by the tail's name.
            model._setTailIndex = SharedTail(model);
            Frames();
            Assert.Equal($"{model._setTailIndex}: Atlyss-Imp-Tail-byrdle tail01", Label("_dolly_customizer", "HB CharGenDX Tail Name Text").text);
            Assert.Equal(6, GameObject.Find("_dolly_customizer").GetComponentsInChildren<Toggle>(true).Count(t => t.name.StartsWith("HB CharGenDX Mirror")));

            (KeyCode key, EyeCondition eyes)[] keys = [(KeyCode.W, EyeCondition.happy), (KeyCode.S, EyeCondition.sad), (KeyCode.A, EyeCondition.angry),
                (KeyCode.D, EyeCondition.shocked), (KeyCode.E, EyeCondition.sparkle), (KeyCode.Q, EyeCondition.seduce), (KeyCode.R, EyeCondition.hurt)];
            // In the creator the same keys map to a different set of eye conditions, and F sets
            // the talk mouth.
            foreach ((KeyCode key, EyeCondition eyes) in keys)
            {
                Press(key);
                Assert.Equal(eyes, model._currentEyeCondition);
            }
            Press(KeyCode.F);
            Assert.Equal(MouthCondition.talk, model._currentMouthCondition);
            // Z pauses the preview animator, and pressing it again sets the speed back to 1.
            Press(KeyCode.Z);
            Assert.Equal(0f, model._raceAnimator.speed);
            Press(KeyCode.Z);
            Assert.Equal(1f, model._raceAnimator.speed);

            // With the pointer over the height slider, one notch of scroll down raises it by 0.4
            // steps, so a value of 1 with a step of 0.5 becomes 1.2.
            Slider height = creator._bodySlider_height;
            height.isPointerInside = true;
            float value = height.value;
            Scroll(-1f);
            Near(value + 0.4f * height.stepSize, height.value, 1e-4f);
            height.isPointerInside = false;
            // With the range override on, selecting race 1 takes the slider's maximum from your
            // Poon height limit.
            using (Set(Cfg._sliderRangeOverride, true))
            {
                Run(() => creator.Select_Race(1));
                Frames();
                Assert.Equal(ConfigManager._yourLimitsBinds[RaceType.Poon][CondType.Height][MinMax.Max].Value, height.maxValue);
            }
        }
        finally
        {
            Run(() => creator.Select_Race(0));
            creator._currentRaceModel._setTailIndex = 0;
            Run(() => menu.Set_MenuCondition(MainMenuCondition.Inactive));
            Frames(2);
        }
    }

    [Fact]
    public void VanityMirrorShowsPartNamesFlipTogglesSliderRangesAndPreviewKeys()
    {
        VanityMirrorManager mirror = VanityMirrorManager._current;
        try
        {
            using (Set(Cfg._sliderRangeOverride, true))
            {
                // The range override is already on when the mirror opens, and the height slider's
                // maximum comes from your limit for the player's race.
                Talk("_npc_vanityMirror");
                Assert.True(mirror._isOpen);
                Assert.Equal(ConfigManager._yourLimitsBinds[Display._race][CondType.Height][MinMax.Max].Value, mirror._bodySlider_height.maxValue);
            }
            PlayerRaceModel model = mirror._setRaceModel;
            model._setTailIndex = SharedTail(model);
            Frames();
            Assert.Equal($"{model._setTailIndex}: Atlyss-Imp-Tail-byrdle tail01", Label("_dolly_vanityMirrorBox_00", "HB VanityMirrorDX Tail Name Text").text);
            Toggle[] flips = GameObject.Find("_dolly_vanityMirrorBox_00").GetComponentsInChildren<Toggle>(true).Where(t => t.name.StartsWith("HB VanityMirrorDX Flip")).ToArray();
            Assert.Equal(6, flips.Length);
            // All six flip toggles start off.
            Assert.All(flips, t => Assert.False(t.isOn));

            (KeyCode key, EyeCondition eyes)[] keys = [(KeyCode.W, EyeCondition.Peeved), (KeyCode.S, EyeCondition.Happy), (KeyCode.A, EyeCondition.Squint),
                (KeyCode.D, EyeCondition.Angry), (KeyCode.E, EyeCondition.Sleepy), (KeyCode.Q, EyeCondition.Focused), (KeyCode.R, EyeCondition.Sad)];
            foreach ((KeyCode key, EyeCondition eyes) in keys)
            {
                Press(key);
                Assert.Equal(eyes, model._currentEyeCondition);
            }
            Press(KeyCode.F);
            Assert.Equal(MouthCondition.Sad, model._currentMouthCondition);

            // Holding Shift doubles the scroll rate, so one notch moves the belly slider 0.8 steps
            // where the creator moves 0.4.
            Slider belly = mirror._bodySlider_bellySize;
            belly.isPointerInside = true;
            float value = belly.value;
            Input.SetKey(KeyCode.LeftShift, true);
            Scroll(-1f);
            Input.SetKey(KeyCode.LeftShift, false);
            Near(value + 0.8f * belly.stepSize, belly.value, 1e-4f);
            belly.isPointerInside = false;
        }
        finally
        {
            CloseDialog();
        }
    }

    [Fact]
    public void TheMirrorsChosenTailShowsOnThePlayerFlippedAndItsModeFollowsTheCommand()
    {
        VanityMirrorManager mirror = VanityMirrorManager._current;
        Toggle flip = GameObject.Find("HB VanityMirrorDX Flip Tail Toggle").GetComponent<Toggle>();
        int tail = Model._setTailIndex;
        Vector3 scale = Model._tailDisplayContainer.localScale;
        try
        {
            Talk("_npc_vanityMirror");
            mirror._setRaceModel._setTailIndex = SharedTail(mirror._setRaceModel);
            // Applying with the flip toggle on copies the chosen tail to the player, shows it, and
            // mirrors the container by negating its x scale.
            flip.isOn = true;
            Run(mirror._applyAppearanceButton.Press);
            Frames();
            Assert.Equal(SharedTail(Model), Model._setTailIndex);
            Assert.True(Model._cachedTails[Model._setTailIndex].gameObject.activeInHierarchy);
            Assert.Equal(-scale.x, Model._tailDisplayContainer.localScale.x);

            // /hb tail down and /hb tail up set and clear the _capeTailMode bool on the tail's
            // animator.
            Animator wag = Model._cachedTails[Model._setTailIndex].transform.parent.GetComponent<Animator>();
            game.Type("/hb tail down");
            Assert.True(wag.GetBool("_capeTailMode"));
            game.Type("/hb tail up");
            Assert.False(wag.GetBool("_capeTailMode"));
        }
        finally
        {
            // Going back to cape mode and reapplying the old tail unflipped must leave the
            // player's tail index and scale as they were.
            game.Type("/hb tail cape");
            mirror._setRaceModel._setTailIndex = tail;
            flip.isOn = false;
            Run(mirror._applyAppearanceButton.Press);
            CloseDialog();
        }
        Assert.Equal(tail, Model._setTailIndex);
        Assert.Equal(scale, Model._tailDisplayContainer.localScale);
    }
    // Phone

    [Fact]
    public void CtrlPCallsThePhoneWhoseShortcutsOpenTheirWindows()
    {
        DialogManager dialogs = DialogManager._current;
        try
        {
            // With the easter egg chance at 0, Ctrl+P reaches Phone.Call with based 0 and is
            // expected to open the HBPhone intro. CheckCall then enables the load-scene camera as
            // the call overlay.
            using (Set(Cfg._easterEggChance, 0)) Press(KeyCode.P, KeyCode.LeftControl);
            Assert.Equal("Homebrewery Phone : Intro", dialogs._currentDialog._dialogKey);
            Assert.True(LoadSceneManager._current._renderLoadSceneCamera.enabled);
            Assert.Equal(["Exit", "Vanity Mirror", "World Portal", "Storage", "Dungeon Portal"], Captions);
            Click("Vanity Mirror");
            Assert.True(VanityMirrorManager._current._isOpen);
            Click("Return");
            Click("World Portal");
            Assert.Equal(DialogUIPrompt._teleporter, dialogs._currentDialogUIPrompt);
            // World Portal uses the map data that Triangulate found by matching the current scene
            // path without regard to case.
            Assert.Same(Me._playerMapInstance._mapData, dialogs._currentTrigger._worldPortalMapData);
            Click("Return");
            Click("Storage");
            Assert.Equal(DialogUIPrompt._storage, dialogs._currentDialogUIPrompt);
            Click("Return");
            // Exit ends the dialog, and the next Phone.Update finds _inCall set while the dialog
            // is closed, so CheckCall turns the overlay off.
            Click("Exit");
            Assert.False(dialogs._isDialogEnabled);
            Assert.False(LoadSceneManager._current._renderLoadSceneCamera.enabled);

            // With the chance at 1, the same keys open the Based intro.
            using (Set(Cfg._easterEggChance, 1)) Press(KeyCode.P, KeyCode.LeftControl);
            Assert.Equal("Based : Intro", dialogs._currentDialog._dialogKey);
            CloseDialog();

            // Any lock other than Free makes Call show its prompt and return before a dialog
            // opens.
            Me._pMove._movementLockType = MovementLockType.ForTime;
            Press(KeyCode.P, KeyCode.LeftControl);
            Assert.Equal("Can't use HB Phone right now!", Prompt);
            Assert.False(dialogs._isDialogEnabled);
        }
        finally
        {
            Me._pMove._movementLockType = MovementLockType.None;
            CloseDialog();
        }
    }

    [Fact]
    public void ThePhoneRescuesThePlayerFromTheVoidUnlessSwitchedOff()
    {
        Vector3 at = Me.transform.position;
        try
        {
            // With rescue off, a player at y -700 stays there for a frame. Once the using block
            // restores the setting, the next Phone.Update finds them below -600, and RescuePlayer
            // moves them to the origin with its prompt.
            using (Set(Cfg._rescueFromVoid, false))
            {
                Me.transform.position = new Vector3(5f, -700f, 5f);
                Frames();
                Assert.Equal(-700f, Me.transform.position.y);
            }
            Frames();
            Assert.Equal(Vector3.zero, Me.transform.position);
            Assert.Equal("HB Phone is rescuing you from the void!", Prompt);
        }
        finally
        {
            // Moving the player back above -600 and running two frames lets Phone.Update clear
            // both rescue flags, so a later fall is rescued again.
            Me.transform.position = at;
            ErrorPromptTextManager.current._errorPromptText = "";
            Frames(2);
        }
    }

    [Fact]
    public void CallingSomeoneShowsTheCallOverlayUntilTheDialogEnds()
    {
        Camera overlay = LoadSceneManager._current._renderLoadSceneCamera;
        try
        {
            // The call opens a dialog with the overlay camera on and the swirl effect playing.
            // CheckCall plays the swirl only while _noLoadScreenEffectsInCall is off.
            game.Type("/hb call mirror");
            Assert.True(DialogManager._current._isDialogEnabled);
            Assert.True(overlay.enabled);
            Assert.True(LoadSceneManager._current._loadSwirlEffect.isPlaying);
        }
        finally
        {
            CloseDialog();
        }
        // Checked after the finally block, once the dialog has closed and the overlay should be
        // off.
        Assert.False(overlay.enabled);
    }
    // Shop

    private const string TestShop = "Component Test Shop";
    private static Shop HBShop => Shop._current;
    /// <summary>
    /// Split keeps the part before the first hyphen, so Token 10-Component-Tests-TradeItem-Token10
    /// is listed as Token 10.
    /// </summary>
    private static string[] Listed => ShopkeepManager._current._listDataEntries.Select(e => e._scriptableItem._itemName.Split('-')[0]).ToArray();

    /// <summary>Opens the shop through Skrit's option, runs the test, then puts the shop back on its first source, page and sort and closes it.</summary>
    private static void InShop(Action test)
    {
        // The shop is opened through the option whose caption ends with ery?. Afterwards the
        // finally block steps back to source 0 in at most ten clicks and presses the sort button,
        // the sixth caption, at most four times until it reads Sort:Mod>Index>Name, then leaves
        // with Thanks!.
        Talk("_npc_Skrit");
        Click("ery?");
        try
        {
            test();
        }
        finally
        {
            for (int i = 0; i < 10 && HBShop._modShopNowInd != 0; i++) Click("<- Previous Source");
            for (int i = 0; i < 4 && !Captions.Contains("Sort:Mod>Index>Name"); i++) Click(Captions[5]);
            Click("Thanks!");
        }
    }

    private static void ToTestShop()
    {
        // Steps forward through the sources at most ten times until the dialog text names the test
        // shop, and the assertion fails if it never does.
        for (int i = 0; i < 10 && !DialogManager._current._dialogTextField.text.Contains("Current: " + TestShop); i++) Click("Next Source ->");
        Assert.Contains("Current: " + TestShop, DialogManager._current._dialogTextField.text);
    }

    [Fact]
    public void SkritsHomebreweryOptionOpensTheShopOfPackItemsWithTheirIcons()
    {
        // Skrit's own dialog must offer the option before the shop is opened through it.
        Talk("_npc_Skrit");
        Assert.Contains(Captions, c => c.EndsWith("ery?"));
        CloseDialog();
        InShop(() =>
        {
            Assert.Equal("#HB", DialogManager._current._currentDialog._dialogKey);
            Assert.True(ShopkeepManager._current._isOpen);
            Assert.Same(HBShop._shopkeep, ShopkeepManager._current._scriptShopkeep);
            Assert.Contains("Current: All Items.", DialogManager._current._dialogTextField.text);
            ToTestShop();
            Assert.Equal(ShopTab.Trade, ShopkeepManager._current._currentShopTab);
            // The test shop fills its first page with 32 items, and within 10 frames every price
            // icon's parent is expected to be hidden.
            Assert.Equal(32, Listed.Length);
            Assert.True(EngineHost.RunUntil(() => ShopkeepManager._current._listDataEntries.All(e => !e._priceIcon.transform.parent.gameObject.activeSelf), 10));

            // Reopening the shop is expected to come back to the test shop as the current source.
            CloseDialog();
            Talk("_npc_Skrit");
            Click("ery?");
            Assert.Equal(TestShop, ShopkeepManager._current._scriptShopkeep._shopName);

            // Icons load over time, so up to 600 frames are allowed for every listed icon to reach
            // width 4.
            Assert.True(EngineHost.RunUntil(() => ShopkeepManager._current._listDataEntries.All(e => e._scriptableItem._itemIcon.texture.width == 4), 600));
        });
    }

    [Fact]
    public void ShopPagesSourcesAndSortsByItsButtonsAndWASD() => InShop(() =>
    {
        ToTestShop();
        // The default sort lists Token 33 first. Tokens 00 to 33 make 34 items, so after 32 on the
        // first page the second page holds Token 01 then Token 00, and a further Next Page shows
        // 32 again.
        Assert.Equal("Token 33", Listed[0]);
        Click("Next Page ->");
        Assert.Equal(["Token 01", "Token 00"], Listed);
        Click("Next Page ->");
        Assert.Equal(32, Listed.Length);
        Click("<- Previous Page");
        Assert.Equal(("Token 31", 32), (Listed[0], Listed.Length));

        // D and A page forward and back, S moves the source away from the test shop, and W returns
        // to it.
        Frames(60);
        Press(KeyCode.D);
        Assert.Equal(("Token 33", 32), (Listed[0], Listed.Length));
        Frames(15);
        Press(KeyCode.A);
        Assert.Equal("Token 31", Listed[0]);
        Frames(15);
        Press(KeyCode.S);
        Assert.DoesNotContain("Current: " + TestShop, DialogManager._current._dialogTextField.text);
        Frames(15);
        Press(KeyCode.W);
        Assert.Contains("Current: " + TestShop, DialogManager._current._dialogTextField.text);

        // Clicking the sort caption switches to Sort:Type>Name, which puts Token 00 and Token 01
        // first.
        Click("Sort:Mod>Index>Name");
        Assert.Equal("Sort:Type>Name", Captions[5]);
        Assert.Equal(["Token 00", "Token 01"], Listed[..2]);
    });
    // Per-frame queues, unloading and start-up

    [Fact]
    public void MainThreadJobsAndMeshAssignmentsRunOnePerFrame()
    {
        List<int> ran = [];
        // The jobs are expected to run one per frame, so once the first has run, the second is
        // still waiting until the next frame.
        MainThreadJobber.AddJob(() => ran.Add(1));
        MainThreadJobber.AddJob(() => ran.Add(2));
        Assert.True(EngineHost.RunUntil(() => ran.Count > 0, 100));
        Assert.Equal([1], ran);
        Frames();
        Assert.Equal([1, 2], ran);

        // The Nothing entry must be found for the mesh part of the test.
        Assert.True(MeshObj.LookupMeshObj("Nothing", out MeshObj nothing));
        MeshFilter[] filters = null;
        Run(() => filters = [new GameObject("HBTestFilterA").AddComponent<MeshFilter>(), new GameObject("HBTestFilterB").AddComponent<MeshFilter>()]);
        try
        {
            // While _loaded is false, MeshObjManager.Update puts the object back at the tail of
            // its queue each frame, so three frames assign nothing.
            nothing._loaded = false;
            Run(() => Array.ForEach(filters, f => MeshObj.RequestMeshAssignment(nothing, f)));
            Frames(3);
            Assert.All(filters, f => Assert.Null(f.sharedMesh));
            // Once the object is loaded, one assignment runs per visit, so the first filter gets
            // its mesh a frame before the second.
            nothing._loaded = true;
            Assert.True(EngineHost.RunUntil(() => filters[0].sharedMesh, 100));
            Assert.Null(filters[1].sharedMesh);
            Frames();
            Assert.Same(MeshObj.NothingMesh, filters[1].sharedMesh);
        }
        finally
        {
            // _loaded is set back to true in any case, so a failure cannot leave the Nothing entry
            // unloaded for later tests.
            nothing._loaded = true;
            Run(() => Array.ForEach(filters, f => Object.Destroy(f.gameObject)));
        }
    }

    [Fact]
    public void ContentLoaderUnloadsFilesLeftUnusedWhileTheInventorysIconsStayLoaded()
    {
        // {i:00} pads to two digits, so Token(10) looks up Token
        // 10-Component-Tests-TradeItem-Token10.
        ScriptableItem Token(int i) => GameManager._current._cachedScriptableItems[$"Token {i:00}-Component-Tests-TradeItem-Token{i:00}"];
        ScriptableItem held = Token(10), unused = Token(11);
        ItemMenuCell inventory = TabMenu._current._itemCell;
        try
        {
            foreach (ScriptableItem item in new[] { held, unused })
            {
                // IsIDNegative gives the id used to load each icon, and both icons must reach
                // width 4 within 600 frames.
                item.IsIDNegative(out int id);
                Run(() => ItemFolder.LookupForAssetLoadAndAssign(id));
            }
            Assert.True(EngineHost.RunUntil(() => held._itemIcon.texture.width == 4 && unused._itemIcon.texture.width == 4, 600));
            // Only the held item goes into the inventory, and the inventory list is refreshed so
            // its icon is in use.
            Me._pInventory.Add_Item(new ItemData { _itemName = held._itemName, _quantity = 1 }, false);
            Run(inventory.Refresh_ListDataEntries);

            // Half-minute frames: stale files are unloaded one per frame after each five-minute check.
            Assert.True(EngineHost.RunUntil(() => unused._itemIcon.texture.width == 1, 400, 30f));
            // The held icon must stay loaded, not dropping to width 1, for 200 more half-minute
            // frames.
            Assert.False(EngineHost.RunUntil(() => held._itemIcon.texture.width == 1, 200, 30f));
        }
        finally
        {
            // The held item is removed and the list refreshed again, so the inventory is back as
            // it was.
            Me._pInventory.Remove_Item(held._itemName, 1);
            Run(inventory.Refresh_ListDataEntries);
            Frames();
        }
    }

    [Fact]
    public void BumpscosityIsRolledAtTheStart()
    {
        // Each known setting has its own start-up line. Any other value expects a line containing
        // (not one of the options).
        string line = Cfg._bumpscosity.Value switch
        {
            0 => "where did all the bumpscosity go?", 1 => "Only a single bumpscosit.", 12 => "Just a light breeze", 50 => "quite a pleasant amount",
            76 => "really getting up there", 100 => "Who turned up the bumpscosity", 1000 => "A thousand?!", _ => "(not one of the options)",
        };
        Assert.Contains(game.Lines(), l => l.Contains(line));
    }
}
