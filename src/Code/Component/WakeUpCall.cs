using CodeTalker.Networking;
using Mirror;
using Homebrewery.Code.Config;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Component;

/// <summary>
/// This component was made in order to support server side mods. It initializes the player character display and its mechanics when the character receives its update.
/// </summary>
[RequireComponent(typeof(Player))]
internal sealed class WakeUpCall : MonoBehaviour
{
    // Player reference
    private Player _player = null!;

    /// <summary>
    /// Sets the character reference.
    /// </summary>
    private void Awake() => _player = GetComponent<Player>();

    /// <summary>
    /// Waits for it's player's update due to server synchronization and initializes both the visuals and the mechanics, then removes itself.
    /// </summary>
    private void Update()
    {
        // Polled every frame until the main player check passes and this player is in game.
        if (!HB.CheckMainPlayer() || _player.L()?._currentGameCondition is not GameCondition.IN_GAME)
            return;

        HB.Log($"WakeUpCall for: {_player}", LogLevel.Info);

        // Adds the Camera DX component to every single player because of how functions like NPE work
        if (_player.isLocalPlayer)
            _player.gameObject.AddComponent<CameraDX>();

        // Caches the playerNetId
        if (!AtlyssNetworkManager._current._soloMode)
        {
            // Keyed by netId; a repeated id overwrites the earlier player.
            HB._players[_player.netIdentity.netId] = _player;
            HB.Log($"Cached NetID: {_player.netIdentity.netId} - {_player._nickname}", LogLevel.Debug);
        }

        // There's gotta be a character display manager
        if (_player._pVisual._playerRaceModel.TryGetComponent<CharDisplayManager>(out var charDisplayManager))
        {
            // Load the player limits to the manager
            charDisplayManager.LoadLimits(_player.isLocalPlayer ? ConfigManager._yourLimitsBinds : ConfigManager._othersLimitsBinds);
            
            // Remote players get the others' limits; only the local one loads as main player.
            charDisplayManager._isMainPlayer = _player.isLocalPlayer;

            if (_player.isLocalPlayer)
                CharDisplayManager.LoadMainPlayer(charDisplayManager);
            else
                charDisplayManager.OtherCharacterLoad();
        }

        _player.gameObject.AddComponent<CondEffectManager>();

        // No need for anything else, early exit
        if (AtlyssNetworkManager._current._soloMode)
        {
            // Solo mode needs no netId cache or network setup, so the component ends here.
            Destroy(this);
            return;
        }

        if (_player.isLocalPlayer)
        {
            // Only the local player marks CT ready. The packet is sent only when floats are on.
            CT._mainPlayerIndex = _player.netIdentity.netId;
            CT._ready = true;

            if (CT._floatsOn)
                CodeTalkerNetwork.SendNetworkPacket(new BF(_netId: _player.netIdentity.netId));
        }

        // Destroy the component to avoid spam
        Destroy(this);
    }
}
