/*
 * Gathers one race's texture groups from its ScriptablePlayerRace, and the display parts under its
 * PlayerRaceModel, into arrays. Building it has side effects: tails and ears are registered by
 * name in the static vanilla tables of TailPartFolder and EarsPartFolder, and each tail gets a
 * TailWagger component. A model with a single ear child also has that child destroyed and its
 * container rescaled and moved.
 */
using UnityEngine;
using System.Linq;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Parts;

namespace Homebrewery.Code.Structs;

// Race Struct containing Textures
internal struct RaceStruct
{
    internal RaceType _type;
    internal ScriptablePlayerRace _scriptRace;
    internal SkinTextureGroup[] _skins;
    internal EyeTextureGroup[] _eyes;
    internal MouthTextureGroup[] _mouth;
    internal PlayerRaceModel _raceModel;
    internal Transform[] _miscStatic;
    internal SkinnedMeshRenderer[] _miscSkinned;
    internal Transform[] _tails;
    internal Transform[] _ears;

    public RaceStruct(RaceType raceType, ScriptablePlayerRace scriptablePlayerRace, PlayerRaceModel playerRaceModel)
    {
        _type = raceType;

        _scriptRace = scriptablePlayerRace;
        _skins = scriptablePlayerRace._skinTextureGroups.ToArray();
        _eyes = scriptablePlayerRace._eyeTextures.ToArray();
        _mouth = scriptablePlayerRace._mouthTextures.ToArray();
        
        _raceModel = playerRaceModel;
        _miscStatic = playerRaceModel._miscDisplayContainer.GetComponentsInChildren<Transform>(true).Skip(1).ToArray(); // Skips container itself
        // Passing true includes inactive children, so hidden misc parts are collected too.
        _miscSkinned = playerRaceModel._miscDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true).ToArray();
        _tails = GetTails(playerRaceModel).ToArray();
        _ears = GetEars(playerRaceModel).ToArray();
    }

    private static Transform[] GetTails(PlayerRaceModel playerRaceModel)
    {
        System.Collections.Generic.List<Transform> tails = new();
        for (int i = 0; i < playerRaceModel._tailDisplayContainer.childCount; i++)
        {
            Transform tail = playerRaceModel._tailDisplayContainer.GetChild(i);
            tails.Add(tail);
            // Indexer assignment overwrites an existing entry, so when two races have tails with
            // the same name, the one built last stays in the table.
            TailPartFolder._vanillaTails[tail.name] = tail;
            // AddComponent runs on every construction, so building a second RaceStruct for the
            // same model adds another TailWagger.
            tail.gameObject.AddComponent<TailWagger>();
        }
        return tails.ToArray();
    }

    private static Transform[] GetEars(PlayerRaceModel playerRaceModel)
    {
        System.Collections.Generic.List<Transform> ears = new();
        if (playerRaceModel._earDisplayContainer.childCount == 1) // Byrdle ears have no other container
        {
            // DestroyImmediate removes the child at once rather than at the end of the frame, and
            // no ears are returned for this model.
            UnityEngine.Object.DestroyImmediate(playerRaceModel._earDisplayContainer.GetChild(0).gameObject);
            playerRaceModel._earDisplayContainer.transform.localScale = EarsPartFolder._byrdleEarsScale;
            playerRaceModel._earDisplayContainer.transform.localPosition = EarsPartFolder._byrdleEarsNudge;
            return System.Array.Empty<Transform>();
        }
        for (int i = 0; i < playerRaceModel._earDisplayContainer.childCount; i++)
        {
            Transform ear = playerRaceModel._earDisplayContainer.GetChild(i);
            ears.Add(ear);
            EarsPartFolder._vanillaEars[ear.name] = ear;
        }
        return ears.ToArray();
    }
}
