/*
 * Declares fixed lookup tables that give, for a built-in hair name and a RaceType, two Vector3
 * values, a reference to a per-race helm-hair table, a texture string and one more string. The
 * outer map is keyed by hair name without regard to case. Each value is an inner map keyed by
 * race, and most inner entries share one of five helm tables that map a race to a helm-hair name
 * with helmPos, helmScale and helmRot vectors. Only data is declared, so every value is set when
 * the type is first initialised. The helm tables sit above the outer map because static
 * initialisers run in textual order.
 */
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed partial class HairPartFolder : PartFolder
    {
        /// <summary>
        /// One static PartDictionary shared by every HairPartFolder instance. It is internal rather
        /// than private, so code anywhere in the assembly can reach it. Nothing in this declaration
        /// adds entries to it.
        /// </summary>
        internal static readonly PartDictionary<HairPartFolder> _dictionary = new PartDictionary<HairPartFolder>();
        /// <summary>
        /// Maps a string to a HairPartFolder using the default string comparer, which is ordinal
        /// and case-sensitive, unlike _vanillaHairParts below. A name that matches there ignoring
        /// case can still miss here if its casing differs. It starts empty, and none of these
        /// declarations fill it.
        /// </summary>
        private static readonly Dictionary<string, HairPartFolder> _vanillaHairPartFolders = new Dictionary<string, HairPartFolder>();

        /// <summary>
        /// Helm table for the byrdle_hairstyle entries. Each value is (helmPath, helmPos,
        /// helmScale, helmRot), the names the outer declaration gives these elements. The tuple
        /// here is unnamed, but tuple names exist only at compile time, so the two types convert by
        /// identity. The keys are Chang, Imp, Kubold and Poon, with no Byrdle key, which matches
        /// the races the byrdle styles list.
        /// </summary>
        private static readonly Dictionary<RaceType, (string, Vector3, Vector3, Vector3)> _byrdleHelmHair = new Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>()
        {
            // Only Chang has a helmRot z of 17; the other three rows use 15. Kubold alone
            // stretches helmScale, to 1.09 on y, and also moves helmPos 0.05 on z. Every row names
            // the same helm path, so the race key changes only the placement vectors.
            [RaceType.Chang] = ("byrdle_helmHair", new Vector3(1.1f, -0.53f, 0f), Vector3.oneVector, new Vector3(0f, 0f, 17f)),
            [RaceType.Imp] = ("byrdle_helmHair", new Vector3(0.9f, -0.8f, 0f), Vector3.oneVector, new Vector3(0f, 0f, 15f)),
            [RaceType.Kubold] = ("byrdle_helmHair", new Vector3(1f, 0.1f, 0.05f), new Vector3(1f, 1.09f, 1f), new Vector3(0f, 0f, 15f)),
            [RaceType.Poon] = ("byrdle_helmHair", new Vector3(1f, -0.1f, 0f), Vector3.oneVector, new Vector3(0f, 0f, 15f))
        };
        /// <summary>
        /// Helm table shared by all ten chang_hairStyle entries, keyed by Byrdle, Imp, Kubold and
        /// Poon.
        /// </summary>
        private static readonly Dictionary<RaceType, (string, Vector3, Vector3, Vector3)> _changHelmHair = new Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>()
        {
            // All four rows are identical: zero helmPos, unit helmScale and zero helmRot. For this
            // helm the race therefore only decides whether a row exists at all. A lookup with
            // Chang finds no row here.
            [RaceType.Byrdle] = ("chang_helmHair", Vector3.zeroVector, Vector3.oneVector, Vector3.zeroVector),
            [RaceType.Imp] = ("chang_helmHair", Vector3.zeroVector, Vector3.oneVector, Vector3.zeroVector),
            [RaceType.Kubold] = ("chang_helmHair", Vector3.zeroVector, Vector3.oneVector, Vector3.zeroVector),
            [RaceType.Poon] = ("chang_helmHair", Vector3.zeroVector, Vector3.oneVector, Vector3.zeroVector)
        };
        /// <summary>
        /// Helm table used by imp_hair00 to imp_hair07 and by imp_spikeHair and imp_bonbonHair. It
        /// has rows for Chang, Byrdle, Kubold and Poon but none for Imp. Indexing it with Imp
        /// throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        private static readonly Dictionary<RaceType, (string, Vector3, Vector3, Vector3)> _impHelmHair = new Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>()
        {
            // helmRot is zero on every row here. Placement comes from helmPos y, which runs from
            // 0.46 for Chang to 1.7 for Kubold. It also comes from helmScale, which shrinks y to
            // between 0.8 and 0.9 and widens z up to 1.15.
            [RaceType.Chang] = ("imp_helmHair", new Vector3(0.007f, 0.46f, -0.025f), new Vector3(1.085f, 0.9f, 1.1f), Vector3.zeroVector),
            [RaceType.Byrdle] = ("imp_helmHair", new Vector3(0.01f, 1.48f, 0.02f), new Vector3(0.9f, 0.8f, 1.04f), Vector3.zeroVector),
            [RaceType.Kubold] = ("imp_helmHair", new Vector3(-0.02f, 1.7f, 0f), new Vector3(0.95f, 0.85f, 1.15f), Vector3.zeroVector),
            [RaceType.Poon] = ("imp_helmHair", new Vector3(0f, 1.2f, 0.05f), new Vector3(0.8f, 0.8f, 1.05f), Vector3.zeroVector)
        };
        /// <summary>
        /// Helm table for the five _koboldHair entries, keyed by Chang, Byrdle, Imp and Poon. Every
        /// row stores the helm path _koboldHelmHair.
        /// </summary>
        private static readonly Dictionary<RaceType, (string, Vector3, Vector3, Vector3)> _kuboldHelmHair = new Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>()
        {
            // The Poon row is the only one here with a rotation. new Vector3(-10f, 0f) uses
            // Unity's two-argument constructor, which sets z to 0, so helmRot is (-10, 0, 0). Its
            // helmPos moves 0.8 on z with zero y, while the other three rows shift down on y by
            // 0.28 to 1.25.
            [RaceType.Chang] = ("_koboldHelmHair", new Vector3(0f, -1.02f, -0.05f), new Vector3(0.9f, 1f, 1.01f), Vector3.zeroVector),
            [RaceType.Byrdle] = ("_koboldHelmHair", new Vector3(0f, -0.28f, 0.03f), new Vector3(0.8f, 0.98f, 1f), Vector3.zeroVector),
            [RaceType.Imp] = ("_koboldHelmHair", new Vector3(0f, -1.25f, 0.01f), new Vector3(0.9f, 1f, 0.93f), Vector3.zeroVector),
            [RaceType.Poon] = ("_koboldHelmHair", new Vector3(0f, 0f, 0.8f), new Vector3(0.8f, 0.85f, 0.7f), new Vector3(-10f, 0f))
        };
        /// <summary>
        /// Helm table for poon_hair01 to poon_hair12, keyed by Chang, Byrdle, Imp and Kubold.
        /// </summary>
        private static readonly Dictionary<RaceType, (string, Vector3, Vector3, Vector3)> _poonHelmHair = new Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>()
        {
            // helmPos is non-zero only on y, apart from Byrdle's z of 0.04. helmScale is unit on
            // every row but Kubold, which narrows x to 0.9. For example, a Kubold lookup yields
            // (poon_helmHair, (0, 0.6, 0), (0.9, 1, 1), (0, 0, 0)).
            [RaceType.Chang] = ("poon_helmHair", new Vector3(0f, -0.47f, 0f), Vector3.oneVector, Vector3.zeroVector),
            [RaceType.Byrdle] = ("poon_helmHair", new Vector3(0f, 0.2f, 0.04f), Vector3.oneVector, Vector3.zeroVector),
            [RaceType.Imp] = ("poon_helmHair", new Vector3(0f, -0.64f, 0f), Vector3.oneVector, Vector3.zeroVector),
            [RaceType.Kubold] = ("poon_helmHair", new Vector3(0f, 0.6f, 0f), new Vector3(0.9f, 1f, 1f), Vector3.zeroVector)
        };
        /// <summary>
        /// Main table: hair name, then race, then (Vector3, Vector3, helm table, string, string).
        /// StringComparer.OrdinalIgnoreCase lets byrdle_hairstyle01 and chang_hairStyle01 match
        /// however a caller cases them. Index initialisers call the setter, so a later key equal to
        /// an earlier one ignoring case silently replaces it rather than throwing. This field reads
        /// the five helm fields while it is being built. If they were moved below it, they would
        /// still be null at that point, and every entry would store null as its helm table.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string helmPath, Vector3 helmPos, Vector3 helmScale, Vector3 helmRot)>, string, string)>> _vanillaHairParts = new Dictionary<string, Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string helmPath, Vector3 helmPos, Vector3 helmScale, Vector3 helmRot)>, string, string)>>(StringComparer.OrdinalIgnoreCase) 
        {
            // Each style builds its own new inner dictionary keyed by RaceType. The helm table it
            // points to is one shared instance, so changing a row of _byrdleHelmHair at run time
            // would change it for all eighteen byrdle styles at once.
            ["byrdle_hairstyle01"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Worked lookup: byrdle_hairstyle01 on an Imp gives first vector (-0.05, -0.87,
                // 0.1), second vector (0.8, 1, 0.9), the byrdle helm table, the texture name
                // ending -OnImp and an empty last string. Every byrdle style uses the same four
                // -On texture names by race and lists no Byrdle row. Across the byrdle styles the
                // first-vector y mostly stays at -0.7 for Chang, -0.87 for Imp and 0.3 for Kubold,
                // while Poon varies.
                [RaceType.Chang] = (new Vector3(-0.05f, -0.65f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(-0.05f, -0.87f, 0.1f), new Vector3(0.8f, 1f, 0.9f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(-0.05f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(-0.05f, -0.26f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle02"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // byrdle_hairstyle03 repeats these four rows exactly. Because each style is its
                // own dictionary, editing one of them does not alter the other.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle03"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Row for row, this holds the same values as byrdle_hairstyle02. Every row uses
                // Vector3.oneVector, which is (1, 1, 1), as its second vector.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle04"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Here the second vector varies by race only on x: 1.15 for Chang, 0.97 for Imp,
                // 1.2 for Kubold and 1 for Poon. Chang and Imp share the first vector (0, -0.7,
                // 0), unlike most byrdle styles, where Imp sits at y -0.87.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), new Vector3(1.15f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.7f, 0f), new Vector3(0.97f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), new Vector3(1.2f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.2f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle05"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Differs from the common byrdle pattern only on z, with Chang at 0.03 and Kubold
                // at 0.08. Imp and Poon keep the usual (0, -0.87, 0) and (0, -0.35, 0).
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0.03f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle06"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Second vectors widen x for Chang (1.2), Kubold (1.1) and Poon (1.05). Poon also
                // moves up to y 0.5 with a y scale of 0.8, the only positive Poon y in any byrdle
                // style.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), new Vector3(1.2f, 1f, 0.95f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), new Vector3(1f, 1f, 0.85f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), new Vector3(1.1f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.5f, 0.03f), new Vector3(1.05f, 0.8f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle07"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Chang and Imp both take a z scale of 0.8 and small z offsets of 0.08 and 0.03.
                // Imp also shifts x by -0.06, and Kubold sits higher than usual at y 0.4.
                [RaceType.Chang] = (new Vector3(0f, -0.65f, 0.08f), new Vector3(1f, 1f, 0.8f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(-0.06f, -0.87f, 0.03f), new Vector3(1f, 1f, 0.8f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.4f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle08"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Holds the same rows as byrdle_hairstyle14 through 18, with Poon at (0, -0.25,
                // 0.08) and unit scale throughout.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.25f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle09"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Small x and z nudges per race: Chang moves 0.06 on x, Kubold moves -0.02 on x
                // and -0.05 on z, and Poon moves -0.1 on z. All scales stay at (1, 1, 1).
                [RaceType.Chang] = (new Vector3(0.06f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(-0.02f, 0.3f, -0.05f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, -0.1f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle10"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Only z differs from the common pattern here: 0.062 for Chang and -0.1 for Imp.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0.062f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, -0.1f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle11"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Imp moves -0.1 on x, Kubold drops to y 0.25 with z -0.05, and Poon moves 0.05 on
                // z.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(-0.1f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.25f, -0.05f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0.05f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle12"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // The first three rows narrow x scale to 0.8. Chang also shifts x by -0.25, the
                // largest x offset in any byrdle style.
                [RaceType.Chang] = (new Vector3(-0.25f, -0.7f, 0f), new Vector3(0.8f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), new Vector3(0.8f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, -0.01f), new Vector3(0.8f, 1f, 1f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle13"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Chang, Imp and Poon flatten z scale to 0.8, while Kubold keeps (1, 1, 1).
                // Positions follow the common pattern.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), new Vector3(1f, 1f, 0.8f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), new Vector3(1f, 1f, 0.8f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.35f, 0f), new Vector3(1f, 1f, 0.8f), _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle14"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // First of five identical styles, 14 to 18, which also match byrdle_hairstyle08.
                // All four rows use unit scale.
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.25f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle15"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Styles 15 to 18 hold exactly the values of style 14. A Poon lookup on any of
                // them returns (0, -0.25, 0.08) and (1, 1, 1).
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.25f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle16"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.25f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle17"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.25f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["byrdle_hairstyle18"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                [RaceType.Chang] = (new Vector3(0f, -0.7f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.87f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.3f, 0f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnKubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.25f, 0.08f), Vector3.oneVector, _byrdleHelmHair, "Galrenex-Homebrewery-Tex-ByrdleHair-OnPoon", string.Empty)
            },
            ["chang_hairStyle01"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Chang styles list Byrdle, Imp, Kubold and Poon and point at _changHelmHair. They
                // leave the texture string as string.Empty on every row, which no other group
                // does. Example: chang_hairStyle01 on a Kubold gives (0, 1, 0) and (1, 1, 1), the
                // chang helm table, whose Kubold row is (chang_helmHair, zero, one, zero), and two
                // empty strings.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.17f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle02"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Compared with style 01, Byrdle rises to y 0.8, and Kubold and Poon gain small z
                // offsets of 0.04 and 0.02.
                [RaceType.Byrdle] = (new Vector3(0f, 0.8f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.17f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1f, 0.04f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.45f, 0.02f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle03"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Three races narrow x scale here: Imp to 0.8 with z at 0.85, Kubold to 0.95 and
                // Poon to 0.8.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.17f, 0f), new Vector3(0.8f, 1f, 0.85f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.05f, 0f), new Vector3(0.95f, 1f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.45f, 0.05f), new Vector3(0.8f, 1f, 1f), _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle04"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Every row keeps unit scale. Kubold at y 1.05 is the only change from the style
                // 01 values.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.17f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.05f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle05"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Imp moves up to y 0.1 and shrinks to (0.9, 0.9, 0.8). Poon takes a z offset of
                // -0.03 and an x scale of 0.95.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.1f, 0f), new Vector3(0.9f, 0.9f, 0.8f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, -0.03f), new Vector3(0.95f, 1f, 1f), _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle06"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Imp takes a z offset of -0.04 and a scale of (0.9, 1, 0.8). Kubold sits at y
                // 1.07.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.17f, -0.04f), new Vector3(0.9f, 1f, 0.8f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.07f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle07"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Every race has a non-unit second vector here, from Byrdle's x of 0.9 to Imp's
                // (0.8, 0.9, 1). Imp also rises to y 0.2.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), new Vector3(0.9f, 1f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.2f, 0f), new Vector3(0.8f, 0.9f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1f, 0.06f), new Vector3(0.9f, 1f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), new Vector3(1f, 1f, 0.95f), _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle08"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle is raised to y 1 with a y scale of 0.88. Imp and Kubold also shrink y
                // slightly, to 0.98 and 0.94, and only Poon keeps unit scale.
                [RaceType.Byrdle] = (new Vector3(0f, 1f, 0f), new Vector3(1f, 0.88f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.17f, 0f), new Vector3(1f, 0.98f, 0.85f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.05f, 0f), new Vector3(1f, 0.94f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle09"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Kubold reaches y 1.6 with a y scale of 0.8, the highest first-vector y in any
                // chang style. Byrdle sits at 0.94 with all three scales below 1.
                [RaceType.Byrdle] = (new Vector3(0f, 0.94f, 0f), new Vector3(0.93f, 0.9f, 0.95f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(-0.02f, -0.17f, 0f), new Vector3(0.9f, 1f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.6f, 0f), new Vector3(0.97f, 0.8f, 1f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), new Vector3(0.92f, 1f, 1f), _changHelmHair, string.Empty, string.Empty)
            },
            ["chang_hairStyle10"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Imp rises to y 0.35 and shrinks on all axes to (0.91, 0.85, 0.8). Poon narrows x
                // to 0.9.
                [RaceType.Byrdle] = (new Vector3(0f, 0.7f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.35f, 0.02f), new Vector3(0.91f, 0.85f, 0.8f), _changHelmHair, string.Empty, string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1f, 0f), Vector3.oneVector, _changHelmHair, string.Empty, string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.35f, 0f), new Vector3(0.9f, 1f, 1f), _changHelmHair, string.Empty, string.Empty)
            },
            ["imp_hair00"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Imp styles list Byrdle, Chang, Kubold and Poon and use _impHelmHair. The Kubold
                // rows store a slash-separated asset path ending _hairgradient_kubold rather than
                // a hyphenated -On name, so the fourth element holds strings in two forms.
                // Example: imp_hair00 on a Poon gives (0, 0.595, 0.027), (0.95, 1, 1.05) and the
                // name ending -OnPoon.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), new Vector3(1f, 1f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.26f, -0.02f), new Vector3(1.15f, 0.98f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.17f, 0f), new Vector3(1.1f, 1f, 1.2f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.595f, 0.027f), new Vector3(0.95f, 1f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair01"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Widens x to 1.15 for Byrdle, Chang and Kubold. Poon is set higher than in
                // imp_hair00, at y 0.65, with a larger z offset of 0.09.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), new Vector3(1.15f, 1f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.2f, -0.02f), new Vector3(1.15f, 1f, 1.01f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.17f, 0f), new Vector3(1.15f, 1f, 1.2f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.65f, 0.09f), new Vector3(1f, 1f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair02"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Poon jumps to y 1 with a y scale of 0.89. Kubold gets the largest z scale in the
                // imp group, 1.25.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), new Vector3(1.2f, 1f, 1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.27f, -0.03f), new Vector3(1.19f, 1f, 1.06f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.22f, 0f), new Vector3(1.18f, 1f, 1.25f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 1f, 0.025f), new Vector3(1f, 0.89f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair03"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Every row has a small negative x or z offset; for example, Chang sits at (-0.02,
                // 0.45, -0.05).
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, -0.02f), new Vector3(1f, 1f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(-0.02f, 0.45f, -0.05f), new Vector3(1.06f, 0.93f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(-0.02f, 1.22f, -0.02f), new Vector3(1.15f, 1f, 1.1f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(-0.05f, 0.62f, 0.05f), new Vector3(1f, 1f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair04"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // imp_hair05 below repeats these rows exactly, all with unit scale, at y 0.87 for
                // Byrdle, 0.17 for Chang, 1.17 for Kubold and 0.52 for Poon.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.17f, 0f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.17f, 0f), Vector3.oneVector, _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.52f, 0f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair05"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Holds the same values as imp_hair04. As a separate dictionary, it can be tuned
                // without touching that style.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.17f, 0f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.17f, 0f), Vector3.oneVector, _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.52f, 0f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair06"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle, Chang and Kubold take small negative z offsets. Poon matches
                // imp_hair02's placement at y 1, but with a y scale of 0.87.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, -0.03f), new Vector3(1f, 1f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.27f, -0.08f), Vector3.oneVector, _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.2f, -0.03f), Vector3.oneVector, _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 1f, 0f), new Vector3(1f, 0.87f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_hair07"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Chang has the largest negative z offset in the imp group, -0.13. Byrdle has the
                // group's highest y, 0.95, with a z scale of 1.2.
                [RaceType.Byrdle] = (new Vector3(0f, 0.95f, -0.012f), new Vector3(1.1f, 1f, 1.2f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.24f, -0.13f), new Vector3(1.18f, 1f, 1.2f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.2f, 0f), new Vector3(1.1f, 1f, 1.2f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.52f, 0.02f), new Vector3(1f, 1f, 1.06f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["_koboldHair_01"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Kobold styles list Byrdle, Chang, Imp and Poon and use _kuboldHelmHair. Their
                // Imp rows store the asset path ending _hairgradient rather than an -OnImp name.
                // Every first vector in this group has a y at or below zero; for example, Imp sits
                // at -1.17 here.
                [RaceType.Byrdle] = (new Vector3(-0.05f, -0.3f, 0f), Vector3.oneVector, _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(-0.05f, -0.4f, 0f), new Vector3(0.95f, 0.85f, 0.9f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(-0.02f, -1.17f, 0f), new Vector3(0.85f, 1f, 0.8f), _kuboldHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Poon] = (new Vector3(-0.01f, -0.65f, 0f), Vector3.oneVector, _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnPoon", string.Empty)
            },
            ["_koboldHair_02"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle alone is placed by z, at -0.3, with y 0. All four rows reduce z scale,
                // down to 0.7 for Imp.
                [RaceType.Byrdle] = (new Vector3(0f, 0f, -0.3f), new Vector3(1f, 0.93f, 0.9f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.4f, 0.05f), new Vector3(1f, 0.88f, 0.85f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.7f, 0.05f), new Vector3(0.9f, 0.9f, 0.7f), _kuboldHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.33f, 0.07f), new Vector3(0.9f, 0.94f, 0.83f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnPoon", string.Empty)
            },
            ["_koboldHair_03"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Poon takes the smallest x scale in the kobold group, 0.75. Imp's scale is (0.85,
                // 0.94, 0.77).
                [RaceType.Byrdle] = (new Vector3(0f, -0.3f, -0.02f), new Vector3(0.8f, 1f, 1f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.85f, 0f), new Vector3(0.9f, 0.95f, 1f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -1f, 0.06f), new Vector3(0.85f, 0.94f, 0.77f), _kuboldHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.52f, 0.1f), new Vector3(0.75f, 0.97f, 0.89f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnPoon", string.Empty)
            },
            ["_koboldHair_04"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // The Poon position new Vector3(0f, -0.13f) uses the two-argument constructor, so
                // z is 0 and the value is (0, -0.13, 0).
                [RaceType.Byrdle] = (new Vector3(0f, -0.3f, 0f), new Vector3(0.9f, 1f, 1f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -1f, -0.05f), new Vector3(0.85f, 1f, 1f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -1.14f, 0.09f), new Vector3(0.8f, 1f, 0.75f), _kuboldHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.13f), new Vector3(0.8f, 0.9f, 0.95f), _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnPoon", string.Empty)
            },
            ["_koboldHair_05"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // All four rows use unit scale. Chang sits at y -1, and Imp sits at -1.17, the
                // same Imp y as in _koboldHair_01.
                [RaceType.Byrdle] = (new Vector3(0f, -0.3f, 0f), Vector3.oneVector, _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -1f, 0f), Vector3.oneVector, _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -1.17f, 0f), Vector3.oneVector, _kuboldHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.65f, 0.03f), Vector3.oneVector, _kuboldHelmHair, "Galrenex-Homebrewery-Tex-KuboldHair-OnPoon", string.Empty)
            },
            ["poon_hair01"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Poon styles list Byrdle, Chang, Imp and Kubold, use _poonHelmHair, and have -On
                // names for all four races. Example: poon_hair01 on a Kubold gives (0, 0.6, 0) and
                // (1, 1, 1), and its helm row is (poon_helmHair, (0, 0.6, 0), (0.9, 1, 1), zero).
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.6f, -0.06f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.6f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair02"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Differs from poon_hair01 only in Imp, at (0, -0.52, 0), and in Kubold, at y
                // 0.65.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.52f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.65f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair03"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Same as poon_hair02 except Kubold, which sits at y 0.59.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.52f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.59f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair04"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle sits at y 0.725 and Chang at y 0, well above the -0.35 that most poon
                // styles use for Chang. Three rows carry x offsets between 0.01 and 0.018.
                [RaceType.Byrdle] = (new Vector3(0.018f, 0.725f, -0.06f), new Vector3(0.86f, 0.9f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0.01f, 0f, 0f), new Vector3(1.13f, 0.9f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0.01f, -0.32f, 0f), new Vector3(1f, 0.92f, 0.77f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.77f, 0f), new Vector3(0.96f, 0.95f, 0.97f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair05"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle widens x to 1.07, while Chang and Imp shrink z. Kubold keeps unit scale
                // at y 0.65.
                [RaceType.Byrdle] = (new Vector3(0f, 0.55f, -0.06f), new Vector3(1.07f, 0.93f, 0.95f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, -0.02f), new Vector3(1f, 0.99f, 0.95f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.52f, -0.04f), new Vector3(0.95f, 1f, 0.85f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.65f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair06"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle widens x to 1.2, the widest x scale in the poon group. Chang, Imp and
                // Kubold sit higher than their usual poon placements and shrink y or z scale.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0f), new Vector3(1.2f, 1f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.07f, -0.06f), new Vector3(1.06f, 0.9f, 0.9f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.22f, -0.02f), new Vector3(1f, 0.9f, 0.78f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.82f, -0.04f), new Vector3(1.08f, 0.94f, 0.96f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair07"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Byrdle, Chang and Kubold share an x scale of 1.17. Imp is the only poon row with
                // a positive y, 0.15.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0f), new Vector3(1.17f, 1f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, -0.07f), new Vector3(1.17f, 1f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.15f, -0.02f), new Vector3(1.03f, 0.8f, 0.8f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0.02f, 0.76f, 0f), new Vector3(1.17f, 0.93f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair08"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Imp uses Vector3.zeroVector, (0, 0, 0), as its first vector. Kubold sits at y 1,
                // the highest Kubold y in the poon group.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0f), Vector3.oneVector, _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.13f, -0.09f), new Vector3(1.02f, 0.93f, 1.06f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, new Vector3(0.9f, 0.85f, 0.88f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1f, 0f), new Vector3(1.06f, 0.9f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair09"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Scales stay between 0.87 and 1.15. Kubold's y scale, 0.955, carries three
                // decimals.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0.04f), new Vector3(1f, 0.97f, 1.02f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, -0.04f), new Vector3(1.15f, 1f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.24f, -0.02f), new Vector3(1f, 0.91f, 0.87f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.79f, -0.03f), new Vector3(1f, 0.955f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair10"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Every row scales slightly; for example, Imp goes to (0.92, 0.9, 0.83). Byrdle
                // sits at y 0.45 with a z offset of -0.06.
                [RaceType.Byrdle] = (new Vector3(0f, 0.45f, -0.06f), new Vector3(1.02f, 0.94f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, -0.06f), new Vector3(1.06f, 1f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.25f, -0.02f), new Vector3(0.92f, 0.9f, 0.83f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.63f, 0f), new Vector3(1.05f, 0.99f, 1.03f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair11"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Chang is set at y 0 with an x scale of 1.17. Kubold takes a positive z offset of
                // 0.04.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0.03f), new Vector3(1f, 0.99f, 0.95f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0f, -0.02f), new Vector3(1.17f, 0.9f, 0.91f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.52f, 0f), new Vector3(1f, 1f, 0.83f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.81f, 0.04f), new Vector3(1.07f, 0.95f, 0.97f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["poon_hair12"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Close to the poon_hair01 placements, except Imp at y -0.46. Chang widens x to
                // 1.13.
                [RaceType.Byrdle] = (new Vector3(0f, 0.35f, 0.04f), new Vector3(1f, 0.97f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.35f, 0f), new Vector3(1.13f, 1f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.46f, 0f), new Vector3(0.99f, 0.95f, 0.86f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnImp", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.65f, 0f), new Vector3(1f, 0.99f, 1f), _poonHelmHair, "Galrenex-Homebrewery-Tex-PoonHair-OnKubold", string.Empty)
            },
            ["imp_spikeHair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Unlike imp_hair00 to 07, this style lists all five races. Its Imp row holds the
                // asset path ending _hairgradient, as the Imp rows of the kobold styles do.
                [RaceType.Byrdle] = (new Vector3(0f, 0.89f, 0f), new Vector3(1.05f, 1f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.2f, -0.05f), new Vector3(1.12f, 1f, 1.15f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.02f, 0f), Vector3.oneVector, _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.19f, 0f), new Vector3(1.05f, 1f, 1.2f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.597f, 0f), new Vector3(1.03f, 1f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["imp_bonbonHair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Also lists five races, with the same texture strings by race as imp_spikeHair.
                // The Imp row's vectors are (0, 0, 0) and (1, 1, 1).
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), new Vector3(1.05f, 1f, 1.05f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnByrdle", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.19f, -0.05f), new Vector3(1.1f, 1f, 1.15f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnChang", string.Empty),
                [RaceType.Imp] = (Vector3.zeroVector, Vector3.oneVector, _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_hairgradient", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.17f, 0f), new Vector3(1.2f, 1f, 1.2f), _impHelmHair, "_graphic/_mesh/00_player/player_meshes/_racemesh_kobold/_hairgradient_kubold", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0.75f, 0.02f), new Vector3(0.97f, 0.95f, 1.1f), _impHelmHair, "Galrenex-Homebrewery-Tex-ImpHair-OnPoon", string.Empty)
            },
            ["_mouthEnemy_hair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // From here to the end, every row stores null as its helm table, so code reading
                // the third element has to allow for null before indexing it by race. These seven
                // styles list all five races, and within each style every row shares one asset
                // path. Second vectors in this style stay at or below 0.6.
                [RaceType.Byrdle] = (new Vector3(0f, 2.7f, 0.07f), new Vector3(0.5f, 0.5f, 0.55f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 2.07f, 0.07f), new Vector3(0.52f, 0.5f, 0.6f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 1.9f, -0.06f), new Vector3(0.5f, 0.5f, 0.45f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 3.01f, 0.07f), new Vector3(0.5f, 0.5f, 0.5f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 2.495f, -0.05f), new Vector3(0.5f, 0.5f, 0.45f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01", string.Empty)
            },
            ["_mouthEnemy_alt00_hair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Identical to _mouthEnemy_hair except for the texture path, which uses tex02
                // instead of tex01.
                [RaceType.Byrdle] = (new Vector3(0f, 2.7f, 0.07f), new Vector3(0.5f, 0.5f, 0.55f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex02", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 2.07f, 0.07f), new Vector3(0.52f, 0.5f, 0.6f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex02", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 1.9f, -0.06f), new Vector3(0.5f, 0.5f, 0.45f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex02", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 3.01f, 0.07f), new Vector3(0.5f, 0.5f, 0.5f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex02", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 2.495f, -0.05f), new Vector3(0.5f, 0.5f, 0.45f), null, "_graphic/_mesh/01_creep/mouth/mouthenemy_tex02", string.Empty)
            },
            ["angela_hairTuft"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Second vectors sit near 0.4, and Kubold stretches z to 0.6.
                [RaceType.Byrdle] = (new Vector3(0f, 0.3f, 0.12f), new Vector3(0.4f, 0.4f, 0.45f), null, "_graphic/_mesh/02_friendlynpc/angela/angelatex_01", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.33f, 0f), new Vector3(0.4f, 0.4f, 0.5f), null, "_graphic/_mesh/02_friendlynpc/angela/angelatex_01", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.7f, 0.2f), new Vector3(0.4f, 0.4f, 0.4f), null, "_graphic/_mesh/02_friendlynpc/angela/angelatex_01", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.67f, 0f), new Vector3(0.4f, 0.39f, 0.6f), null, "_graphic/_mesh/02_friendlynpc/angela/angelatex_01", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 0f, 0.2f), new Vector3(0.4f, 0.4f, 0.45f), null, "_graphic/_mesh/02_friendlynpc/angela/angelatex_01", string.Empty)
            },
            ["_ruko_hair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Kubold at y 1.4 and Poon at y 1.25 are the highest placements here. The x and z
                // scales run from 0.63 to 0.83.
                [RaceType.Byrdle] = (new Vector3(0f, 0.87f, 0f), new Vector3(0.63f, 0.63f, 0.68f), null, "_graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.4f, 0f), new Vector3(0.7f, 0.56f, 0.73f), null, "_graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.3f, 0f), new Vector3(0.63f, 0.56f, 0.63f), null, "_graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.4f, 0f), new Vector3(0.65f, 0.56f, 0.83f), null, "_graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, 1.25f, 0.1f), new Vector3(0.63f, 0.49f, 0.68f), null, "_graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00", string.Empty)
            },
            ["_sally_hair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Holds the smallest scales in the table, 0.38 on most axes. Every row but
                // Kubold's has a negative y, down to -1.1 for Imp.
                [RaceType.Byrdle] = (new Vector3(0f, -0.27f, 0f), new Vector3(0.38f, 0.38f, 0.43f), null, "_graphic/_mesh/02_friendlynpc/sally/sallytex_base", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.97f, -0.1f), new Vector3(0.5f, 0.38f, 0.48f), null, "_graphic/_mesh/02_friendlynpc/sally/sallytex_base", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -1.1f, 0f), new Vector3(0.38f, 0.38f, 0.38f), null, "_graphic/_mesh/02_friendlynpc/sally/sallytex_base", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 0.07f, -0.01f), new Vector3(0.5f, 0.38f, 0.58f), null, "_graphic/_mesh/02_friendlynpc/sally/sallytex_base", string.Empty),
                [RaceType.Poon] = (new Vector3(0f, -0.505f, 0f), new Vector3(0.38f, 0.38f, 0.43f), null, "_graphic/_mesh/02_friendlynpc/sally/sallytex_base", string.Empty)
            },
            ["_sallyworker00_hair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Kubold has an x offset of 0.07 and Poon one of -0.01. The y scale is 0.5 on four
                // rows and 0.58 for Byrdle.
                [RaceType.Byrdle] = (new Vector3(0f, 0.8f, 0f), new Vector3(0.58f, 0.58f, 0.63f), null, "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, 0.55f, 0f), new Vector3(0.58f, 0.5f, 0.68f), null, "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, 0.37f, 0f), new Vector3(0.58f, 0.5f, 0.58f), null, "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00", string.Empty),
                [RaceType.Kubold] = (new Vector3(0.07f, 1.5f, 0f), new Vector3(0.58f, 0.5f, 0.73f), null, "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00", string.Empty),
                [RaceType.Poon] = (new Vector3(-0.01f, 0.95f, 0f), new Vector3(0.58f, 0.5f, 0.63f), null, "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00", string.Empty)
            },
            ["_vivi_hair"] = new Dictionary<RaceType, (Vector3, Vector3, Dictionary<RaceType, (string, Vector3, Vector3, Vector3)>, string, string)>()
            {
                // Last entry; C# initialiser syntax allows the trailing comma after it. Poon takes
                // the largest z offset here, 0.15, and the smallest x and y scales, 0.68 and 0.6.
                [RaceType.Byrdle] = (new Vector3(0f, 0.57f, 0.05f), new Vector3(0.8f, 0.7f, 0.75f), null, "_graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00", string.Empty),
                [RaceType.Chang] = (new Vector3(0f, -0.13f, 0.05f), new Vector3(0.8f, 0.7f, 0.8f), null, "_graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00", string.Empty),
                [RaceType.Imp] = (new Vector3(0f, -0.35f, 0.09f), new Vector3(0.7f, 0.7f, 0.65f), null, "_graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00", string.Empty),
                [RaceType.Kubold] = (new Vector3(0f, 1.05f, 0.08f), new Vector3(0.8f, 0.65f, 0.8f), null, "_graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00", string.Empty),
                [RaceType.Poon] = (new Vector3(-0.01f, 0.7f, 0.15f), new Vector3(0.68f, 0.6f, 0.75f), null, "_graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00", string.Empty)
            },
        };
    }
}
