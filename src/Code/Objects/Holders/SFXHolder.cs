/*
 * Tracks one sound slot of a weapon or consumable: the text naming the sound, whether it is empty
 * or has failed, and the SFXFile it resolved to. Prepare reads the text from the item folder, and
 * AttemptSFXAssign looks it up. PlaySFX and PlaySFXLoop play the sound only when the lookup found
 * a file. An index of 10 selects the slot's single sound field; any other index selects that entry
 * of the slot's sound array.
 */
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using System;
using UnityEngine;

namespace Homebrewery.Code.Objects.Holders;

internal sealed class SFXHolder : AssetHolder {
    private readonly int _index;
    private readonly SFXTarg _sfxTarg;

    private SFXFile? _sfxFile;

    internal SFXHolder ( SFXTarg sfxTarg, int index ) {
        _sfxTarg = sfxTarg;
        _index = index;
    }

    internal bool _hasSFXFile => _sfxFile != null;

    internal void Prepare ( ItemFolder itemFolder ) {
        // Dropping the old file first means a blank string leaves nothing to play.
        _sfxFile = null;
        AssetString = GetSFXString ( itemFolder )
            .Replace ( LOCAL, itemFolder._contentPack.Name, StringComparison.OrdinalIgnoreCase );
        Empty = AssetString.Length == 0;
        Error = false;
    }

    private string GetSFXString ( ItemFolder item ) {
        return item switch {
            WeaponItemFolder weapon => _sfxTarg switch {
                SFXTarg._hitSound => _index == 10 ? weapon._hitSound : GetSFXStringFromGroup ( weapon._hitSoundArray ),
                SFXTarg._drawSound => _index == 10 ? weapon._drawSound : GetSFXStringFromGroup ( weapon._drawSoundArray ),
                SFXTarg._stowSound => _index == 10 ? weapon._stowSound : GetSFXStringFromGroup ( weapon._stowSoundArray ),
                SFXTarg._swingSound => _index == 10
                    ? weapon._swingSound
                    : GetSFXStringFromGroup ( weapon._swingSoundArray ),
                SFXTarg._idleSound => _index == 10 ? weapon._idleSound : GetSFXStringFromGroup ( weapon._idleSoundArray ),
                SFXTarg._startChargeSound => _index == 10
                    ? weapon._startChargeSound
                    : GetSFXStringFromGroup ( weapon._startChargeSoundArray ),
                SFXTarg._chargingSound => _index == 10
                    ? weapon._chargingSound
                    : GetSFXStringFromGroup ( weapon._chargingSoundArray ),
                SFXTarg._chargeAttackSound => _index == 10
                    ? weapon._chargeAttackSound
                    : GetSFXStringFromGroup ( weapon._chargeAttackSoundArray ),
                _ => throw new InvalidOperationException ( "SFXTarg invalid!" )
            },
            ConsumableItemFolder consumable => _sfxTarg switch {
                SFXTarg.usesound => _index == 10
                    ? consumable.usesound
                    : GetSFXStringFromGroup ( consumable._useSoundArray ),
                _ => throw new InvalidOperationException ( "SFXTarg invalid!" )
            },
            _ => throw new InvalidOperationException ( "SFXTarg invalid!" )
        };
    }

    private string GetSFXStringFromGroup ( ReadOnlySpan<string> strings ) {
        // An index past the end yields an empty string, which Prepare treats as Empty; for
        // example, with two entries and index 2 the slot is empty and never looked up.
        if (strings.Length <= _index)
            return string.Empty;
        return strings[_index];
    }

    internal void AttemptSFXAssign ( ScriptableItem item ) {
        // An empty slot is not an error, so it returns without logging.
        if (Empty || SFXFile.TryGetSFXFile ( AssetString, out _sfxFile ))
            return;
        // Group slots add Group[n] to the field name in both the log and the description, for
        // example _hitSoundGroup[1].
        HB.Log (
            $"[SFXAssignFail] Item: '{item.name}'; Field: {_sfxTarg}{( _index == 10 ? string.Empty : $"Group[{_index}]" )}; Value: '{AssetString}'", 3 );
        // Error makes the red description line appear only once per Prepare.
        if (!Error) {
            Error = true;
            item._itemDescription += $"\n<color=red>Could not get {_sfxTarg}{( _index == 10 ? string.Empty : $"Group[{_index}]" )}!</color>";
        }
    }

    internal void PlaySFX ( AudioSource audioSource, float volume ) {
        if (_sfxFile != null)
            SFXFile.PlaySFX ( _sfxFile, audioSource, volume );
    }

    internal void PlaySFXLoop ( AudioSource audioSource, float volume ) {
        if (_sfxFile != null)
            SFXFile.PlaySFXLoop ( _sfxFile, audioSource, volume );
    }
}
