/*
 * Manages tail parts for player race models. Each part clones an existing tail object under a race
 * model's tail container, then later gets a mesh, a texture and its own position, scale and
 * rotation. Custom parts and built-in tails re-registered for other races both go through
 * TailProperties. That method clones the tail once, records the clone's sibling index as the
 * part's reserved index and adds the part to the static dictionary keyed by race and index.
 * InsertAllPartsAgain rebuilds those clones for a race model from the dictionary, and
 * AttemptMeshAssign pushes the mesh and transform onto a target renderer.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Homebrewery.Code.Content.Parts
{
	/// <summary>
	/// One tail part. The serialized fields hold its settings, and the other fields hold runtime
	/// objects created in TailProperties or AttemptMeshAssign.
	/// </summary>
	[Serializable]
	internal sealed class TailPartFolder : PartFolder
	{
		/// <summary>
		/// Key into _vanillaTails naming the tail to clone. A key that is not found falls back to
		/// the container's second child.
		/// </summary>
		[SerializeField]
		private string _baseTail = string.Empty;
		/// <summary>
		/// Renderer of this part's own clone, made the first time TailProperties runs. A null
		/// sharedMesh here means the mesh still has to be looked up in AttemptMeshAssign.
		/// </summary>
		private SkinnedMeshRenderer _skinnedMeshRenderer;
		/// <summary>
		/// "default" in any case keeps the cloned tail's mesh, an empty name gives
		/// MeshObj.NothingMesh, and any other name is looked up as a MeshObj in AttemptMeshAssign.
		/// </summary>
		[SerializeField]
		internal string _mesh = string.Empty;
		/// <summary>
		/// MeshObj this part is registered with through SwapMeshUser. It stays null for tails that
		/// keep the default mesh.
		/// </summary>
		private MeshObj _tailMeshObj;
		/// <summary>
		/// Tails have a single texture target, and GetTextureString accepts only this one.
		/// </summary>
		protected override TexTarg[] _texTargs { get; } = [TexTarg.Skin_Tail];
		/// <summary>
		/// Texture path reported for Skin_Tail. SetupVanillaTailParts copies it from the built-in
		/// table.
		/// </summary>
		[SerializeField]
		internal string _texture = string.Empty;
		/// <summary>
		/// Texture read from the Skin_Tail texture file in TailProperties, or null when none was
		/// loaded.
		/// </summary>
		private Texture2D _texture2D;
		protected override string _type { get; } = "Tail";

		/// <summary>
		/// Position, scale and rotation are applied to the parent of both renderers in
		/// AttemptMeshAssign.
		/// </summary>
		[SerializeField]
		internal Vector3 _position = Vector3.zeroVector;
		[SerializeField]
		internal Vector3 _scale = Vector3.oneVector;
		/// <summary>
		/// Euler angles, converted with Quaternion.Euler when applied.
		/// </summary>
		[SerializeField]
		internal Vector3 _rotation = Vector3.zeroVector;

		/// <summary>
		/// Parts by race and reserved index. TailProperties fills it, and the load, insert and
		/// override-texture methods read it.
		/// </summary>
		internal static readonly PartDictionary<TailPartFolder> _dictionary = new();
		/// <summary>
		/// Set when _mesh is "default"; such tails skip the MeshObj lookup in AttemptMeshAssign.
		/// </summary>
		private bool _isVanillaTail = false;
		/// <summary>
		/// Tail transforms to clone from, keyed by base tail name ignoring case. It is only read in
		/// this class.
		/// </summary>
		internal static readonly Dictionary<string, Transform> _vanillaTails = new(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Built-in parts by generated name. Dictionary.Add throws on a repeated name, so a second
		/// run of SetupVanillaTailParts fails on its first entry.
		/// </summary>
		private static readonly Dictionary<string, TailPartFolder> _vanillaTailPartFolders = [];
		/// <summary>
		/// Chang entries use this 1/100 scale and offsets about a hundredth of the other races'.
		/// For example, byrdle_tail01 sits at y -0.017 on Chang but -0.5 on Imp.
		/// </summary>
		private static readonly Vector3 _changScale = new(0.01f, 0.01f, 0.01f);

		/// <summary>
		/// Built-in tail name mapped to each race it is offered to, with that race's position,
		/// scale and texture path. Most tails leave out one race. The orca tail lists all five
		/// races and also shrinks the mesh, for example 0.65 on Byrdle.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<RaceType, (Vector3 position, Vector3 scale, string texture)>> _vanillaTailParts =
		new(StringComparer.OrdinalIgnoreCase)
		{
			["_empty"] = new()
			{
				[RaceType.Byrdle] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (Vector3.zeroVector, Vector3.oneVector, string.Empty)
			},

			["byrdle_tail01"] = new()
			{
				[RaceType.Chang] = (new(0, -0.017f, -0.002f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.5f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.4f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (Vector3.zeroVector, Vector3.oneVector, string.Empty)
			},

			["byrdle_tail02"] = new()
			{
				[RaceType.Chang] = (new(0, -0.018f, -0.003f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.8f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty)
			},

			["byrdle_tail03"] = new()
			{
				[RaceType.Chang] = (new(0, -0.017f, -0.003f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.5f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.4f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (Vector3.zeroVector, Vector3.oneVector, string.Empty)
			},

			["byrdle_tail04"] = new()
			{
				[RaceType.Chang] = (new(0, -0.017f, -0.003f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.5f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.3f, -0.4f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0, -0.1f), Vector3.oneVector, string.Empty)
			},

			["changTail_ratTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.3f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Imp] = (new(0, -0.1f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.7f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.5f, -0.2f), Vector3.oneVector, string.Empty)
			},

			["changTail_squirrelTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.45f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Imp] = (new(0, 0, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.9f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.6f, -0.2f), Vector3.oneVector, string.Empty)
			},

			["changTail_hamsterTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.45f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Imp] = (Vector3.zeroVector, Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.9f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.6f, 0), Vector3.oneVector, string.Empty)
			},

			["changTail_chinchillaTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.3f, -0.3f), Vector3.oneVector, string.Empty),
				[RaceType.Imp] = (new(0, -0.1f, -0.3f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.7f, -0.35f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.45f, -0.2f), Vector3.oneVector, string.Empty)
			},

			["changTail_otterTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.15f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Imp] = (new(0, -0.3f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.5f, -0.35f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.3f, -0.2f), Vector3.oneVector, string.Empty)
			},

			["changTail_beaverTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.15f, -0.2f), Vector3.oneVector, CHANGTAILTEX_01),
				[RaceType.Imp] = (new(0, -0.3f, -0.2f), Vector3.oneVector, CHANGTAILTEX_01),
				[RaceType.Kubold] = (new(0, 0.5f, -0.35f), Vector3.oneVector, CHANGTAILTEX_01),
				[RaceType.Poon] = (new(0, 0.3f, -0.2f), Vector3.oneVector, CHANGTAILTEX_01)
			},

			["_impTail_sharkTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.5f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.012f, -0.002f), _changScale, string.Empty),
				[RaceType.Kubold] = (new(0, 0.9f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.55f, 0), Vector3.oneVector, string.Empty)
			},

			["_impTail_sharkTail02"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.5f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.012f, -0.002f), _changScale, string.Empty),
				[RaceType.Kubold] = (new(0, 0.9f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.55f, 0), Vector3.oneVector, string.Empty)
			},

			["_impTail_impTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.5f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.012f, -0.0025f), _changScale, string.Empty),
				[RaceType.Kubold] = (new(0, 0.9f, -0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, 0.55f, 0), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_dragon"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, 0), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.7f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_stub"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.3f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, -0.001f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.9f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.4f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_rigid"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, 0), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.7f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_spike"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, 0), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.7f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_dino"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, 0), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.7f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_slender"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, 0), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.7f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_koboldTail_smudragon"] = new()
			{
				[RaceType.Byrdle] = (new(0, -0.2f, 0), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.019f, 0), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.7f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Poon] = (new(0, -0.2f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_poonTail_poofTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.2f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.015f, -0.002f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.3f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.5f, 0.1f), Vector3.oneVector, string.Empty)
			},

			["_poonTail_foxTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.1f, -0.3f), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.016f, -0.004f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.4f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.5f, -0.3f), Vector3.oneVector, string.Empty)
			},

			["_poonTail_poofTail02"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.1f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.016f, -0.001f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.4f, 0.1f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.5f, -0.1f), Vector3.oneVector, string.Empty)
			},

			["_poonTail_catTail"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.2f, -0.3f), Vector3.oneVector, string.Empty),
				[RaceType.Chang] = (new(0, -0.015f, -0.004f), _changScale, string.Empty),
				[RaceType.Imp] = (new(0, -0.3f, -0.2f), Vector3.oneVector, string.Empty),
				[RaceType.Kubold] = (new(0, 0.6f, -0.4f), Vector3.oneVector, string.Empty)
			},

			["_sanctumOrca"] = new()
			{
				[RaceType.Byrdle] = (new(0, 0.2f, 0.2f), new(0.65f, 0.65f, 0.65f), ORCATAILTEX),
				[RaceType.Chang] = (new(0, -0.014f), new(0.006f, 0.006f, 0.006f), ORCATAILTEX),
				[RaceType.Imp] = (new(0, -0.1f, 0.1f), new(0.55f, 0.55f, 0.55f), ORCATAILTEX),
				[RaceType.Kubold] = (new(0, 0.4f, 0.2f), new(0.7f, 0.7f, 0.7f), ORCATAILTEX),
				[RaceType.Poon] = (new(0, 0.2f, 0.2f), new(0.65f, 0.65f, 0.65f), ORCATAILTEX)
			}
		};

		/// <summary>
		/// Texture path for every entry of the beaver tail.
		/// </summary>
		private const string CHANGTAILTEX_01 = "_graphic/_mesh/00_player/player_meshes/_racemesh_chang/changtailtex_01";
		private const string ORCATAILTEX = "_graphic/_mesh/02_friendlynpc/sanctumorca/sanctumorcatex_01";

		/// <summary>
		/// Reloads the textures of one part. Does nothing when the race and index pair is not
		/// registered.
		/// </summary>
		internal static void LoadCustomPart(RaceType race, int index)
		{
			if (_dictionary.TryGetPart(race, index, out var part))
			{
				part.LoadTexture2Ds();
			}
		}
		/// <summary>
		/// Reloads textures for every part of every race in _races.
		/// </summary>
		internal static void LoadAll()
		{
			foreach (RaceType race in _races)
			{
				foreach (var part in _dictionary.GetPartList(race))
				{
					part.LoadTexture2Ds();
				}
			}
		}

		/// <summary>
		/// Rebuilds the part clones on a race model whose tail container holds only its own tails.
		/// The clones are appended in part-list order, and their renderers are added to the model's
		/// cached tail array.
		/// </summary>
		internal static void InsertAllPartsAgain(PlayerRaceModel raceModel)
		{
			// Race models whose race name has no RaceType entry are left untouched.
			if (!Lookup._raceTypes.TryGetValue(raceModel._scriptablePlayerRace._raceName, out var race)) 
				return;

			List<SkinnedMeshRenderer> skins = [];
			// Runs before any clone is added, so only pre-existing children get a TailWagger here.
			// A clone carries one only if its source object had one, since Instantiate copies
			// components.
			for (int i = 0; i < raceModel._tailDisplayContainer.childCount; i++)
			{
				var child = raceModel._tailDisplayContainer.GetChild(i).gameObject;
				if (child.GetComponent<TailWagger>() == null)
				{
					child.AddComponent<TailWagger>();
				}
			}

			foreach (TailPartFolder folder in _dictionary.GetPartList(race))
			{
				// Same source choice as TailProperties. The fallback needs the container to have
				// at least two children.
				if (!_vanillaTails.TryGetValue(folder._baseTail, out Transform tail))
				{
					tail = raceModel._tailDisplayContainer.GetChild(1);
				}

				Transform tailTransform = UnityEngine.Object.Instantiate(tail);
				tailTransform.parent = raceModel._tailDisplayContainer;
				// The clone and every descendant, inactive ones included, take the container's
				// layer so they render with the model.
				tailTransform.gameObject.layer = raceModel._tailDisplayContainer.gameObject.layer;

				foreach (Transform children in tailTransform.GetComponentsInChildren<Transform>(true))
				{
					children.gameObject.layer = raceModel._tailDisplayContainer.gameObject.layer;
				}
				tailTransform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
				// The clone starts hidden and local to the container. AttemptMeshAssign later
				// moves it and supplies its mesh.
				tailTransform.gameObject.SetActive(false);

				tailTransform.name = folder.Name + "-GameObject";

				var renderer = tailTransform.GetComponentInChildren<SkinnedMeshRenderer>(true);
				// Non-default tails get a null mesh, which AttemptMeshAssign fills from the part's
				// MeshObj.
				renderer.sharedMesh = folder._mesh.Equals("default", StringComparison.OrdinalIgnoreCase)
					? renderer.sharedMesh
					: null;
				renderer.name = folder.Name + "-Renderer";

				skins.Add(renderer);
			}

			// Builds a new array from the old cached tails followed by the new renderers.
			raceModel._cachedTails = [.. raceModel._cachedTails, .. skins];
		}

		protected override void ReloadModelParts()
		{
			// Only tails with an assigned MeshObj have a mesh file to reload.
			_tailMeshObj?.ReloadMeshFile();
		}

		internal bool TryGetTexture([NotNullWhen(true)] out Texture2D texture2D)
		{
			texture2D = _texture2D;
			// Fails both when no texture is set and when Unity reports the texture as destroyed,
			// through the UnityEngine.Object bool conversion.
			return texture2D != null && texture2D;
		}

		internal static bool CheckForOverrideTexture(RaceType race, int index)
		{
			// True only when the part is registered and its texture is still alive.
			return _dictionary.TryGetPart(race, index, out TailPartFolder part) && part._texture2D;
		}

		protected override string GetTextureString(TexTarg texTarg)
		{
			// Any target other than Skin_Tail throws, because _texTargs lists only that one.
			return texTarg switch
			{
				TexTarg.Skin_Tail => _texture,
				_ => throw new InvalidOperationException("TextureString target invalid!")
			};
		}

		protected override void CreateName()
		{
			// Uses the directory name, or the current Name when the directory name is null.
			Name = CreateName(_contentPack.Name, Race, _type, _directoryInfo.Name ?? Name);
		}
		/// <summary>
		/// Creates the clone and registers the part on the first call, then resolves the mesh mode
		/// and the texture on every call. Name and _baseTail must already be set, because the clone
		/// is named and chosen from them. TextureFiles must exist, because the texture step reads
		/// its Skin_Tail entry.
		/// </summary>
		private void TailProperties()
		{
			// Always uses the race's current race model. InsertAllPartsAgain recreates these
			// clones on any other model.
			var racemodel = HB._raceStructs[Race]._raceModel;

			// The guard keeps later calls from cloning or registering the part a second time.
			if (!HasReservedIndex)
			{
				Transform tail;
				if (!_vanillaTails.TryGetValue(_baseTail, out tail))
				{
					tail = racemodel._tailDisplayContainer.GetChild(1);
				}

				Transform tailTransform = UnityEngine.Object.Instantiate(tail);
				tailTransform.parent = racemodel._tailDisplayContainer;
				tailTransform.gameObject.layer = racemodel._tailDisplayContainer.gameObject.layer;

				foreach (Transform children in tailTransform.GetComponentsInChildren<Transform>(true))
				{
					children.gameObject.layer = racemodel._tailDisplayContainer.gameObject.layer;
				}
				tailTransform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
				tailTransform.gameObject.SetActive(false);

				tailTransform.name = Name + "-GameObject";
				_skinnedMeshRenderer = tailTransform.GetComponentInChildren<SkinnedMeshRenderer>(true);
				_skinnedMeshRenderer.name = Name + "-Renderer";

				// The reserved index is the clone's position among the container's children, so
				// the order of those children matters.
				SetReservedIndex(Race, tailTransform.GetSiblingIndex());
				HasReservedIndex = true;
				_dictionary.AddPart(this);
			}

			// Mesh Stuff
			HBFolder.LocalModName(_contentPack.Name, ref _mesh);
			// LocalModName may rewrite _mesh through ref before the comparison, so the test sees
			// the resolved name.
			if (!_mesh.Equals("default", StringComparison.OrdinalIgnoreCase))
			{
				// An empty name gets the placeholder mesh and so skips lookup in
				// AttemptMeshAssign. Any other name is cleared to null so that lookup happens.
				_skinnedMeshRenderer.sharedMesh = _mesh.Length == 0 ? MeshObj.NothingMesh : null;
			}
			else
			{
				// Default-mesh tails keep the mesh copied with the cloned tail.
				_isVanillaTail = true;
			}

			// Texture Stuff
			if (TextureFiles[TexTarg.Skin_Tail] is not null && TextureFiles[TexTarg.Skin_Tail].TryGetTexture(out var texture2D))
				_texture2D = texture2D;
			else
				_texture2D = null;
		}
		protected override void PartSetup()
		{
			TailProperties();
		}

		/// <summary>
		/// Left empty because the index is reserved in TailProperties, once the clone's sibling
		/// index is known.
		/// </summary>
		protected override void ReserveIndexEarly() { }

		/// <summary>
		/// Swaps the mesh on this part's own clone only. Renderers passed to AttemptMeshAssign are
		/// not changed.
		/// </summary>
		internal void ReplaceTailMesh(Mesh mesh)
		{
			_skinnedMeshRenderer.sharedMesh = mesh;
		}

		/// <summary>
		/// Gives renderer the part's mesh and places both renderer's parent and this part's own
		/// clone parent. If the lookup of a named mesh fails, it logs and returns before touching
		/// either transform.
		/// </summary>
		internal void AttemptMeshAssign(SkinnedMeshRenderer renderer)
		{
			if (!_isVanillaTail)
			{
				// A mesh already present, such as NothingMesh or one from an earlier call, skips
				// the lookup.
				if (_skinnedMeshRenderer.sharedMesh == null)
				{
					if (MeshObj.LookupMeshObj(_mesh, out var meshObj))
					{
						MeshObj.RequestMeshAssignment(meshObj, _skinnedMeshRenderer, false);
						// Records this part as a user of the new MeshObj and keeps it in
						// _tailMeshObj for later assignments and reloads.
						MeshObj.SwapMeshUser(ref _tailMeshObj, meshObj, this);
					}
					else
					{
						HB.Log($"[MeshAssignFail] Tail: {Name}; Field: _mesh; Value: '{_mesh}'", LogLevel.Warning);
						return;
					}
				}
			}
			// Runs on every successful call, including default-mesh tails, where _tailMeshObj may
			// be null.
			_tailMeshObj?.BumpTimestamp();
			MeshObj.RequestMeshAssignment(_tailMeshObj, renderer, false);
			// Scale comes before position and rotation. For a Chang entry, 0.01 shrinks the parent
			// a hundredfold before it moves to y -0.017.
			renderer.transform.parent.localScale = _scale;
			renderer.transform.parent.SetLocalPositionAndRotation(_position, Quaternion.Euler(_rotation));

			// The same transform goes onto the part's own clone, so both copies stay aligned.
			_skinnedMeshRenderer.transform.parent.localScale = _scale;
			_skinnedMeshRenderer.transform.parent.SetLocalPositionAndRotation(_position, Quaternion.Euler(_rotation));
		}

		/// <summary>
		/// Registers every tail and race pair from the table as a part of the game's own content
		/// pack, each using its tail's own mesh.
		/// </summary>
		internal static void SetupVanillaTailParts()
		{
			foreach (var (baseName, raceData) in _vanillaTailParts)
			{
				foreach (var (race, (position, scale, texture)) in raceData)
				{
					// A new folder is set up per race, so each pair gets its own clone and
					// reserved index.
					var folder = Setup(new TailPartFolder(), ContentPack._atylssItself, race, null);

					folder._baseTail = baseName;
					// "default" makes TailProperties set _isVanillaTail and keep the cloned mesh.
					folder._mesh = "default";
					folder._position = position;
					folder._scale = scale;
					folder._texture = texture;
					// For example, byrdle_tail01 for Chang becomes
					// "Atlyss-Chang-Tail-byrdle_tail01".
					folder.Name = $"Atlyss-{race}-Tail-{baseName}";

					// Must come before TailProperties, which reads TextureFiles.
					folder.MakeTextureFiles();
					folder.TailProperties();

					// Throws if a folder with this name already exists in the collection.
					_vanillaTailPartFolders.Add(folder.Name, folder);
				}
			}
		}
	}
}
