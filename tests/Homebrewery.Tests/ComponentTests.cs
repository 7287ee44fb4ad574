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
    private static Player Me => Player._mainPlayer;
    private static PlayerRaceModel Model => Me._pVisual._playerRaceModel;
    private static CharDisplayManager Display => Model.GetComponent<CharDisplayManager>();
    private static MainConfig Cfg => MainConfig._current;
    private static string Prompt => ErrorPromptTextManager.current._errorPromptText;

    private static void Run(Action action) => EngineHost.Invoke(action);
    private static void Frames(int count = 1) => GameLauncher.Frames(count);

    /// <summary>A key pressed and let go, a modifier held around it.</summary>
    private static void Press(KeyCode key, KeyCode modifier = KeyCode.None)
    {
        if (modifier != KeyCode.None) Input.SetKey(modifier, true);
        Hold(key, 1);
        if (modifier != KeyCode.None) Input.SetKey(modifier, false);
        Frames();
    }

    private static void Hold(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Frames(frames);
        Input.SetKey(key, false);
        Frames();
    }

    private static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    private static void Scroll(float amount)
    {
        Input.Scroll(amount);
        Frames();
    }

    /// <summary>Sets a config value until disposed.</summary>
    private static IDisposable Set<T>(ConfigEntry<T> entry, T value)
    {
        T old = entry.Value;
        entry.Value = value;
        return new Undo(() => entry.Value = old);
    }

    private sealed class Undo(Action undo) : IDisposable
    {
        public void Dispose() => undo();
    }

    private static Button[] Buttons => DialogManager._current._selectionButtons.Where(b => b.gameObject.activeSelf).ToArray();
    private static string[] Captions => Buttons.Select(b => b.GetComponentInChildren<Text>().text).ToArray();

    private static void Click(string caption)
    {
        Run(() => Buttons.First(b => b.GetComponentInChildren<Text>().text.EndsWith(caption)).Press());
        Frames(3);
    }

    private static void Talk(string npc)
    {
        DialogTrigger trigger = GameObject.Find(npc).GetComponentInChildren<DialogTrigger>();
        Run(() => trigger.BeginDialog(trigger._scriptDialogData));
        Frames(2);
    }

    private static void CloseDialog()
    {
        Run(() => DialogManager._current.End_Dialog());
        Frames(2);
    }

    // HB's own Update

    [Fact]
    public void LeftAltXTurnsTheHotkeysOffAndOnAndFoodDigestsWhileOn()
    {
        try
        {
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
            Near(1f - 1f / Cfg._foodDigestRate.Value, HB._foodLevel, 1e-4f);
        }
        finally
        {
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
            using (Set(Cfg._slashShortcut, false)) Press(KeyCode.Slash);
            Assert.False(input.isFocused);

            Press(KeyCode.Slash);
            Assert.True(chat._focusedInChat);
            Assert.True(input.isFocused);
            Assert.Equal("/", input.text);
            Assert.Contains(chat._focusInputSfx, chat.aSrc.playedClips);
        }
        finally
        {
            Run(() => chat.Send_ChatMessage(""));
            input.DeactivateInputField();
            Frames(10);
        }
    }

    [Fact]
    public void CharacterSelectKeysChangeThePreviewsEyesAndMouth()
    {
        MainMenuManager menu = MainMenuManager._current;
        Run(() => menu.Set_MenuCondition(MainMenuCondition.CharacterSelect));
        Frames(2);
        try
        {
            PlayerRaceModel preview = menu._characterSelectManager._setRaceModelED._playerRaceModel;
            Assert.NotNull(preview.GetComponent<CharDisplayManager>());
            (KeyCode key, EyeCondition eyes)[] keys = [(KeyCode.W, EyeCondition.Blink), (KeyCode.S, EyeCondition.Lookaway), (KeyCode.A, EyeCondition.Lookleft),
                (KeyCode.D, EyeCondition.Lookright), (KeyCode.E, EyeCondition.Stunned), (KeyCode.Q, EyeCondition.Tired), (KeyCode.R, EyeCondition.Dead)];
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
        using (Set(ConfigManager._othersLimitsBinds[RaceType.Imp][CondType.Height][MinMax.Max], 5f))
        {
            try
            {
                other = GameHost.SpawnRemotePlayer("Visitor", "76561198000000077");
                Frames(2);
                CharDisplayManager display = other._pVisual._playerRaceModel.GetComponent<CharDisplayManager>();
                Assert.Null(other.GetComponent<WakeUpCall>());
                Assert.NotNull(other.GetComponent<CondEffectManager>());
                Assert.Null(other.GetComponent<CameraDX>());
                Assert.False(display._isMainPlayer);
                Assert.True(display._hasSaveFile);
                Assert.Equal(5f, display.GetAllLimits()[13]);
                Assert.Same(other, HB._players[other.netIdentity.netId]);
                Assert.Contains(game.Lines(), l => l.StartsWith("WakeUpCall for: _player(Visitor)"));
            }
            finally
            {
                if (other) Run(() => Object.Destroy(other.gameObject));
                AtlyssNetworkManager._current._soloMode = true;
                Frames();
            }
        }
    }
    // CameraDX

    private static KeyCode Pad(GamepadButton button) => KeyCode.JoystickButton0 + (int)button;

    /// <summary>Runs a camera test with CameraDX on, putting the camera back after.</summary>
    private void WithCamera(Action test)
    {
        CameraFunction rig = CameraFunction._current;
        (Transform follow, Vector3 adjust) = (rig._CameraFollowObj, rig.positionAdjust);
        game.Type("/hb cam on");
        try
        {
            test();
        }
        finally
        {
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
        Scroll(100f);
        Assert.Equal(Cfg._cameraDX_MaxZoom.Value, camera._maxDistance);
        Scroll(-100f);
        Assert.Equal(Cfg._cameraDX_MinZoom.Value, camera._maxDistance);
        Assert.False(Me._pVisual._raceModelRenderMod.activeSelf);

        Scroll(1f);
        Near(Cfg._cameraDX_MinZoom.Value + 0.1f * Cfg._cameraDX_ZoomStep.Value, camera._maxDistance);
        Assert.True(Me._pVisual._raceModelRenderMod.activeSelf);
        float at = camera._maxDistance;
        Hold(Pad(GamepadButton.DPadDown), 30);
        Near(at + 0.5f * Cfg._cameraDX_ZoomSpeed.Value, camera._maxDistance);
        Hold(Controls._zoomIn, 15);
        Near(at + 0.25f * Cfg._cameraDX_ZoomSpeed.Value, camera._maxDistance);
        Hold(Controls._zoomOut, 15);
        Near(at + 0.5f * Cfg._cameraDX_ZoomSpeed.Value, camera._maxDistance);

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
        game.Type("/hb fc");
        Transform cam = CameraFunction._current._CameraFollowObj;
        Vector3 player = Me.transform.position;
        Assert.Equal(MovementLockType.Action, Me._pMove._movementLockType);

        Vector3 from = cam.position;
        Hold(KeyCode.W, 30);
        Near(20f, cam.position.z - from.z);
        Assert.Equal(player, Me.transform.position);

        Input.SetAxis("Mouse X", 90f);
        Frames();
        Input.SetAxis("Mouse X", 0f);
        game.Type("/hb fc speed 80");
        from = cam.position;
        Hold(KeyCode.W, 30);
        Near(40f, cam.position.x - from.x);
        game.Type("/hb fc axis");
        from = cam.position;
        Hold(KeyCode.W, 30);
        Near(40f, cam.position.z - from.z);
        game.Type("/hb fc axis");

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
            using (Set(Cfg._cameraDX_OverrideFarClipPlane, true))
            using (Set(Cfg._cameraDX_OverrideFarClipPlane_Value, 1234f))
            {
                Frames();
                Assert.Equal(1234f, rig._mainCamera.farClipPlane);
                Assert.Equal(1234f, rig._UICamera.farClipPlane);
            }
            using (Set(Cfg._cameraDX_CameraOrbitsHead, true))
            {
                Frames();
                Assert.Equal("CameraDXObject", rig._CameraFollowObj.name);
                Assert.Equal(Model._headBoneTransform.rotation, rig._CameraFollowObj.rotation);
                Near(0.45f + 0.5f * (Model._armatureTransform.localScale.y - 1f), rig.positionAdjust.y);
            }
        }
        finally
        {
            rig._mainCamera.farClipPlane = rig._UICamera.farClipPlane = far;
        }
    });
}
