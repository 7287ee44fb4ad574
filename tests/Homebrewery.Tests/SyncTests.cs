/*
 * Drives packet sync between the local player and a spawned remote player in a non-solo game. It
 * asserts on what CodeTalkerNetwork records as sent, and on how the remote side changes when those
 * packets are replayed. The constructor snapshots save, profile, disk and limit config state, then
 * records the sent-packet count before entering the lobby. Sent and LastSent only look past that
 * count, and FromRemote rewrites sender and addressee before replaying. Dispose puts every
 * snapshot back before returning to a solo game. The tests match packets by the first float of a
 * BF's V.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using CodeTalker.Networking;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using Homebrewery.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Homebrewery.Tests;

internal static partial class TestPacks
{
    /// <summary>An eye part every race can pick, for the part markers the mirror sends.</summary>
    static partial void Sync(string root) => Write(Path.Combine(PackFolder(root, "SyncPack"), "Eyes", "HB_ALLRACES", "Starry", "center.png"), Png(4, 4, 250, 220, 40));
}

/// <summary>
/// Sync over CodeTalker. The local player hosts a lobby and another player joins; each packet goes out from the
/// plugin's own trigger, and the same packet as the other player's client sends it (its net id as sender, addressed
/// to us where it was addressed) changes that player on this side. Each test leaves the game solo again.
/// </summary>
[Collection("Game")]
public sealed class SyncTests : IDisposable
{
    /// <summary>
    /// Steam id the remote player is spawned with; the last test shows that packets received under
    /// any other id are refused.
    /// </summary>
    private const string RemoteSteamId = "76561198000000002";
    /// <summary>
    /// The constructor reads each of these slots and Dispose writes it back in the same order.
    /// </summary>
    private static readonly Folder[] _dyeSlots = [Folder.Helm, Folder.Cape, Folder.Chestpiece, Folder.Leggings, Folder.Eyes, Folder.Mouth];
    private static readonly Folder[] _partSlots = [Folder.Ears, Folder.Eyes, Folder.Hair, Folder.Mouth, Folder.Skin, Folder.Misc, Folder.Tail];
    private readonly GameFixture _game;
    private readonly Player _local, _remote;
    /// <summary>
    /// Count of recorded packets before this test's lobby was entered; Sent(_sent) and LastSent see
    /// only packets after it.
    /// </summary>
    private readonly int _sent;
    // What outlives the players: the slot's HB save, the profile's looks, the limits config.
    private readonly SaveFile _save;
    private readonly TailMode _tail;
    private readonly FlipStates _flips;
    private readonly ColorAdjustShader_Profile[] _dyes;
    private readonly string[] _markers;
    private readonly PlayerAppearance_Profile _looks;
    private readonly Dictionary<ConfigEntry<float>, float> _limits;
    /// <summary>
    /// Null when the save file did not exist, in which case Dispose deletes the file instead of
    /// rewriting it.
    /// </summary>
    private readonly byte[]? _saveOnDisk;

    public SyncTests(GameFixture game)
    {
        _game = game;
        _save = SaveFile._saveFiles[ProfileDataManager._current.SelectedFileIndex + 1];
        (_tail, _flips) = (_save._tailMode, _save._flipStates);
        _dyes = _dyeSlots.Select(_save.GetColourAdjust).ToArray();
        _markers = _partSlots.Select(p => _save[p]).ToArray();
        _looks = ProfileDataManager._current._characterFile._appearanceProfile;
        _saveOnDisk = File.Exists(_save._fileInfo.FullName) ? File.ReadAllBytes(_save._fileInfo.FullName) : null;
        // Flattens the three nested levels of _yourLimitsBinds into entries keyed by the entry
        // itself, so Dispose can put back each float limit.
        _limits = ConfigManager._yourLimitsBinds.Values.SelectMany(r => r.Values).SelectMany(m => m.Values).ToDictionary(e => e, e => e.Value);

        // The game is left and a frame passes before the count is taken, so the hello and answers
        // sent on entering come after _sent.
        GameHost.LeaveGame();
        GameLauncher.Frames(1);
        _sent = CodeTalkerNetwork.SentPackets.Count;
        _local = GameHost.EnterGame(0, solo: false);
        GameLauncher.Frames(10);
        _remote = GameHost.SpawnRemotePlayer("Remote", RemoteSteamId);
        GameLauncher.Frames(5);
    }

    public void Dispose()
    {
        // Teardown removes the remote and leaves the game before restoring save and profile state,
        // then enters a solo game again for the next test.
        GameHost.RemoveRemotePlayer(_remote);
        GameHost.LeaveGame();
        GameLauncher.Frames(1);
        (CT._ready, CT._mainPlayerIndex) = (false, 0);
        (_save._tailMode, _save._flipStates) = (_tail, _flips);
        for (int i = 0; i < _dyeSlots.Length; i++) _save.SetColourAdjust(_dyeSlots[i], _dyes[i]);
        for (int i = 0; i < _partSlots.Length; i++) _save[_partSlots[i]] = _markers[i];
        ProfileDataManager._current._characterFile._appearanceProfile = _looks;
        ProfileDataManager._current.Save_ProfileData();
        // The raw bytes are written after Save_ProfileData, so the slot file ends identical to the
        // snapshot whatever that save call wrote.
        if (_saveOnDisk != null) File.WriteAllBytes(_save._fileInfo.FullName, _saveOnDisk);
        else File.Delete(_save._fileInfo.FullName);
        foreach ((ConfigEntry<float> entry, float value) in _limits) if (entry.Value != value) entry.Value = value;
        GameHost.EnterGame();
        GameLauncher.Frames(10);
    }

    private uint RemoteId => _remote.netId;
    private CharDisplayManager Remote => _remote._pVisual._playerRaceModel.GetComponent<CharDisplayManager>();
    /// <summary>
    /// Skips the first `from` recorded packets and yields their payloads; callers take a count just
    /// before an action so they see only what that action sent.
    /// </summary>
    private IEnumerable<object> Sent(int from) => CodeTalkerNetwork.SentPackets.Skip(from).Select(p => p.Packet);
    /// <summary>
    /// Last BF since the lobby opened whose V[0] equals type; Last throws when none was sent, which
    /// fails the test.
    /// </summary>
    private BF LastSent(float type) => Sent(_sent).OfType<BF>().Last(f => f.V[0] == type);

    /// <summary>
    /// Replays a packet the local player sent as if the remote client had sent it. V[1] becomes the
    /// remote's net id; a V[2] of -1 stays as is, and any other addressee becomes
    /// CT._mainPlayerIndex. For example, [7, localNetId, -1, 1] is received as [7, RemoteId, -1,
    /// 1].
    /// </summary>
    private void FromRemote(BF packet)
    {
        // The spread copies into a new array, so the recorded packet itself is not rewritten.
        float[] v = [.. packet.V];
        (v[1], v[2]) = (RemoteId, v[2] == -1f ? -1f : CT._mainPlayerIndex);
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new BF { V = v });
    }

    /// <summary>
    /// Same rewrite for S packets, whose V holds strings; here the empty string plays the part that
    /// -1 plays for BF.
    /// </summary>
    private void FromRemote(S packet)
    {
        string[] v = [.. packet.V];
        (v[1], v[2]) = (RemoteId.ToString(), v[2] == "" ? "" : CT._mainPlayerIndex.ToString());
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new S { V = v });
    }

    /// <summary>
    /// Adds one of the armor dye at that index in _armorDyes to the local inventory and consumes
    /// it, all inside EngineHost.Invoke.
    /// </summary>
    private void UseDye(int index)
    {
        var dye = new ItemData { _itemName = GameManager._current._statLogics._armorDyes[index]._itemName, _quantity = 1 };
        EngineHost.Invoke(() => { _local._pInventory.Add_Item(dye, false); _local._pInventory.Cmd_UseConsumable(dye); });
    }

    /// <summary>Opens the vanity mirror, lets the player change the looks there, and applies them.</summary>
    private static void ApplyAtMirror(Action<VanityMirrorManager> change)
    {
        // Open, change, apply and close all run in one EngineHost.Invoke, and two frames pass
        // before returning.
        EngineHost.Invoke(() =>
        {
            VanityMirrorManager mirror = VanityMirrorManager._current;
            mirror.Open_VanityMirror();
            change(mirror);
            mirror._applyAppearanceButton.Press();
            mirror.Close_VanityMirror();
        });
        GameLauncher.Frames(2);
    }

    [Fact]
    public void WakingInALobbySaysHelloAndHellosAreAnswered()
    {
        // The first BF after entering is the hello: type 0, our net id, -1 as addressee, and
        // nothing more.
        Assert.Equal([0f, _local.netId, -1f], Sent(_sent).OfType<BF>().First().V);
        // Our own hello, echoed back, is answered to everyone.
        Assert.Equal([1f, 5f, 7f, 6f], Sent(_sent).OfType<BF>().Skip(1).Select(f => f.V[0]));
        // Every BF from entering, the hello included, carries -1 as addressee.
        Assert.All(Sent(_sent).OfType<BF>(), f => Assert.Equal(-1f, f.V[2]));

        int from = CodeTalkerNetwork.SentPackets.Count;
        // A hello from the remote, built with its net id, gets the same four answer types in the
        // same order.
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new BF(RemoteId));
        BF[] answer = Sent(from).OfType<BF>().ToArray();
        Assert.Equal([1f, 5f, 7f, 6f], answer.Select(f => f.V[0]));
        // Limits and dyes are addressed to the remote by net id in V[2], while the tail and flip
        // answers still carry -1.
        Assert.Equal([RemoteId, RemoteId, -1f, -1f], answer.Select(f => f.V[2]));
        // The limits answer carries GetAllLimits from V[3] onward.
        Assert.Equal(CharDisplayManager._local.GetAllLimits(), answer[0].V[3..]);

        // With every dye at its default, the answer holds no dyes.
        foreach (Folder slot in _dyeSlots) _save.SetColourAdjust(slot, CharDisplayManager._defaultColorAdjust);
        from = CodeTalkerNetwork.SentPackets.Count;
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new BF(RemoteId));
        Assert.Equal([1f, 7f, 6f], Sent(from).OfType<BF>().Select(f => f.V[0]));
    }

    [Fact]
    public void LimitsCommandSendsLimits()
    {
        Assert.Contains("Your Imp range for Belly is now Min: -75 / Max: 250", _game.Type("/hb mylimits me belly max 250"));
        FromRemote(LastSent(1f));
        // Index 5 of GetAllLimits is where this test expects belly's max.
        Assert.Equal(250f, Remote.GetAllLimits()[5]);
    }

    [Fact]
    public void ConditionEffectRunsFromItsEchoAndOnTheSender()
    {
        _game.Type("/hb fx invisible 5");
        // The command's duration of 5 lands in V[4], after the condition type.
        Assert.Equal([2f, _local.netId, -1f, (float)CondType.Invisible, 5f, 1f, 1f / 60f, 0f], LastSent(2f).V);
        // The sender is hidden before any echo arrives; the remote side needs a frame after
        // receiving.
        Assert.True(_local._pVisual._forceHidden);
        FromRemote(LastSent(2f));
        GameLauncher.Frames(1);
        Assert.True(_remote._pVisual._forceHidden);
    }

    [Fact]
    public void ScaleCommandScalesTheSender()
    {
        Assert.Contains("belly scaling from", _game.Type("/hb scale belly 40 1"));
        FromRemote(LastSent(3f));
        // Eighty frames pass before both players are checked to be within one of the target 40.
        GameLauncher.Frames(80);
        Assert.InRange(_remote._pVisual._playerRaceModel._bellyWeight, 39f, 41f);
        Assert.InRange(_local._pVisual._playerRaceModel._bellyWeight, 39f, 41f);
    }

    [Fact]
    public void UsingADyeSendsItsColour()
    {
        UseDye(3);
        ColorAdjustShader_Profile dye = GameManager._current._statLogics._armorDyes[3]._dyeParams;
        // V[4] to V[7] carry the dye item's own hue, saturation, brightness and contrast.
        Assert.Equal([4f, _local.netId, -1f, 0f, dye._hue, dye._saturation, dye._brightness, dye._contrast], LastSent(4f).V);
        FromRemote(LastSent(4f));
        Assert.Equal(CharDisplayManager._local.GetDyesIfNotDefault(), Remote.GetDyesIfNotDefault());
        // Index 2 of GetDyesIfNotDefault is expected to hold the hue just sent.
        Assert.Equal(dye._hue, Remote.GetDyesIfNotDefault()[2]);
    }

    [Fact]
    public void HelloIsAnsweredWithAllDyes()
    {
        UseDye(5);
        // The type 4 packet from this dye is not replayed, so the remote differs until the hello's
        // type 5 answer is replayed.
        Assert.NotEqual(CharDisplayManager._local.GetDyesIfNotDefault(), Remote.GetDyesIfNotDefault());
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new BF(RemoteId));
        FromRemote(LastSent(5f));
        Assert.Equal(CharDisplayManager._local.GetDyesIfNotDefault(), Remote.GetDyesIfNotDefault());
    }

    [Fact]
    public void MirrorSendsChangedFlipStates()
    {
        int from = CodeTalkerNetwork.SentPackets.Count;
        ApplyAtMirror(_ => { });
        // Applying with nothing changed sends no type 6.
        Assert.DoesNotContain(Sent(from).OfType<BF>(), f => f.V[0] == 6f);
        Toggle flipEyes = GameObject.Find("HB VanityMirrorDX Flip Eyes Toggle").GetComponent<Toggle>();
        ApplyAtMirror(_ => flipEyes.isOn = true);
        // The toggle is reset outside ApplyAtMirror, so no further apply runs and the last type 6
        // still carries Eyes.
        flipEyes.isOn = false;
        Assert.Equal([6f, _local.netId, -1f, (float)FlipStates.Eyes], LastSent(6f).V);
        FromRemote(LastSent(6f));
        Assert.Equal(FlipStates.Eyes, Remote.GetFlipStates());
    }

    [Fact]
    public void TailCommandSendsTailMode()
    {
        Assert.Contains("TailMode set to: Up", _game.Type("/hb tail up"));
        FromRemote(LastSent(7f));
        Assert.Equal(TailMode.Up, Remote.GetTailMode());
    }

    [Fact]
    public void MirrorSendsPartMarkers()
    {
        // Single requires the SyncPack eye part to be the only eyes part listed for the local
        // race.
        EyesPartFolder starry = EyesPartFolder._dictionary.GetPartList(CharDisplayManager._local._race).Single();
        Assert.True(PartDictionary.TryGetPartIndex(Folder.Eyes, CharDisplayManager._local._race, starry.Name, out int eyes));
        ApplyAtMirror(m => m._setRaceModel.SetEyeIndex = eyes);
        S sent = Sent(_sent).OfType<S>().Last();
        // The S packet keeps type "0" and the sender net id, uses "" as addressee, and carries the
        // part name at V[5] with the other marker slots empty.
        Assert.Equal(["0", _local.netId.ToString(), "", "", "", starry.Name, ""], sent.V);
        FromRemote(sent);
        Assert.Equal(starry.Name, Remote.GetPartMarker(Folder.Eyes));
        // Receiving the marker also sets the remote model's eye index to that part's index.
        Assert.Equal(eyes, _remote._pVisual._playerRaceModel._setEyeIndex);
        // A newcomer's hello gets the markers addressed to it.
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new BF(RemoteId));
        Assert.Equal(["0", _local.netId.ToString(), RemoteId.ToString(), "", "", starry.Name, ""], Sent(_sent).OfType<S>().Last().V);
    }

    [Fact]
    public void PacketsFromUnknownOrForgedSendersOrBeforeReadyAreRefused()
    {
        // A valid tail packet from the remote, used below both while refused and when finally
        // accepted.
        BF up = new(7f, RemoteId, [(float)TailMode.Up]);
        int log = _game.Lines().Length;
        // Four inputs are refused: an unknown net id, the right net id from another Steam id as BF
        // and as S, and a valid packet while CT._ready is false.
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, new BF(7f, 999, [(float)TailMode.Up]));
        CodeTalkerNetwork.ReceivePacket("76561198000000099", up);
        CodeTalkerNetwork.ReceivePacket("76561198000000099", new S("0", RemoteId.ToString(), ["", "", "x", ""]));
        CT._ready = false;
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, up);
        CT._ready = true;
        string[] refused = _game.Lines().Skip(log).ToArray();
        // Only three log lines appear, so the packet received while not ready is dropped without
        // logging.
        Assert.Equal(3, refused.Length);
        Assert.StartsWith("[MissingPlayerNetID] (999)", refused[0]);
        Assert.All(refused[1..], l => Assert.StartsWith($"[InvalidPacket] Sender SteamID did not match the SteamID of the Player the packet referenced by NetID ({RemoteId})!", l));
        // The remote still has the Cape tail and an empty eye marker, so none of the four packets
        // changed it.
        Assert.Equal(TailMode.Cape, Remote.GetTailMode());
        Assert.Equal("", Remote.GetPartMarker(Folder.Eyes));
        // The same packet is accepted once CT._ready is true again.
        CodeTalkerNetwork.ReceivePacket(RemoteSteamId, up);
        Assert.Equal(TailMode.Up, Remote.GetTailMode());
    }
}
