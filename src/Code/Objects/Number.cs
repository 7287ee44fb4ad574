/*
 * Builds the branching dialog for a phone-style menu object and packs it into a
 * ScriptableDialogData asset. The public string fields hold Name and the texts, while the private
 * dialogs, selections and branches start with placeholder values. Init copies the texts into them,
 * prefixes keys and tags with Name, links selections into dialogs and dialogs into branches, and
 * then fills DialogData. Navigation depends on each selection's _setDialogIndex matching a
 * branch's position in the array Init assigns to _dialogBranches. Sprites come from HB.Sprites
 * when the object is constructed, while sound clips are looked up during Init.
 */
using Homebrewery.Code.Content.Assets;
using System.Collections.Generic;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Objects;

internal sealed class Number
{
	/// <summary>
	/// Prefix for every dialog key, every branch tag and the asset name; it must be set before Init
	/// reads it.
	/// </summary>
	public string Name = "Homebrewery Phone";

	public string DiaIntroText = "...";

	/// <summary>
	/// _dialogInput and _dialogSelections are placeholders that Init overwrites. The key keeps its
	/// suffix and gets Name in front, so with the default Name it becomes 'Homebrewery Phone :
	/// Intro'.
	/// </summary>
	private readonly Dialog _diaIntro = new()
	{
		_dialogInput = "...",
		_dialogKey = " : Intro",
		_dialogUI = DialogUIPrompt._prompt,
		facepic = null,
		_dialogSelections = []
	};

	public string SelIntroExitText = "Exit";

	/// <summary>
	/// The value -1 matches no position in the _dialogBranches array, unlike the other selections
	/// here.
	/// </summary>
	private readonly DialogSelection _selIntroExit = new()
	{
		_selectionCaption = "Exit",
		_setDialogIndex = -1,
		_selectionIcon = HB.Sprites["ExitIco"]
	};

	public string DiaExitText = "...";

	private readonly Dialog _diaExit = new()
	{
		_dialogInput = "...",
		_dialogKey = " : Exit",
		_dialogUI = DialogUIPrompt._prompt,
		facepic = null,
		_dialogSelections = []
	};

	public string DiaMainText = "...";

	private readonly Dialog _diaMain = new()
	{
		_dialogInput = "...",
		_dialogKey = " : Main",
		_dialogUI = DialogUIPrompt._prompt,
		facepic = null,
		_dialogSelections = []
	};

	public string SelExitText = "Exit";

	/// <summary>
	/// Index 1 is _braExit's position in _dialogBranches. Only the main dialog lists this
	/// selection; the intro puts _selIntroExit in the same first slot.
	/// </summary>
	public readonly DialogSelection SelExit = new()
	{
		_selectionCaption = "Exit",
		_setDialogIndex = 1,
		_selectionIcon = HB.Sprites["ExitIco"]
	};

	public string SelVanityText = "Vanity Mirror";

	/// <summary>
	/// Index 3 is _braVanity's position in _dialogBranches. The intro and main dialogs both list
	/// this same instance.
	/// </summary>
	private readonly DialogSelection _selVanity = new()
	{
		_selectionCaption = "Vanity Mirror",
		_setDialogIndex = 3,
		_selectionIcon = HB.Sprites["VanityIco"]
	};

	public string DiaVanityText = "...";

	private readonly Dialog _diaVanity = new()
	{
		_dialogInput = "...",
		_dialogKey = " : Vanity",
		_dialogUI = DialogUIPrompt._selection,
		facepic = null,
		_dialogSelections = []
	};

	public string SelVanityReturnText = "Return";

	/// <summary>
	/// Every Return selection uses index 2, the position of _braMain rather than _braIntro.
	/// </summary>
	private readonly DialogSelection _selVanityReturn = new()
	{
		_selectionCaption = "Return",
		_setDialogIndex = 2,
		_selectionIcon = HB.Sprites["BackIco"]
	};

	public string SelWPortalText = "World Portal";

	private readonly DialogSelection _selWPortal = new()
	{
		_selectionCaption = "World Portal",
		_setDialogIndex = 4,
		_selectionIcon = HB.Sprites["PortalIco"]
	};

	public string DiaWPortalText = "...";

	private readonly Dialog _diaWPortal = new()
	{
		_dialogInput = "...",
		_dialogKey = " : World Portal",
		_dialogUI = DialogUIPrompt._teleporter,
		facepic = null,
		_dialogSelections = []
	};

	public string SelWPortalReturnText = "Return";

	private readonly DialogSelection _selWPortalReturn = new()
	{
		_selectionCaption = "Return",
		_setDialogIndex = 2,
		_selectionIcon = HB.Sprites["BackIco"]
	};

	public string SelStorageText = "Storage";

	private readonly DialogSelection _selStorage = new()
	{
		_selectionCaption = "Storage",
		_setDialogIndex = 5,
		_selectionIcon = HB.Sprites["StorageIco"]
	};

	public string DiaStorageText = "...";

	private readonly Dialog _diaStorage = new()
	{
		_dialogInput = "...",
		_dialogKey = " : Storage",
		_dialogUI = DialogUIPrompt._storage,
		facepic = null,
		_dialogSelections = []
	};

	public string SelStorageReturnText = "Return";

	private readonly DialogSelection _selStorageReturn = new()
	{
		_selectionCaption = "Return",
		_setDialogIndex = 2,
		_selectionIcon = HB.Sprites["BackIco"]
	};

	public string SelDPortalText = "Dungeon Portal";

	private readonly DialogSelection _selDPortal = new()
	{
		_selectionCaption = "Dungeon Portal",
		_setDialogIndex = 6,
		_selectionIcon = HB.Sprites["DungeonIco"]
	};

	public string DiaDPortalText = "...";

	private readonly Dialog _diaDPortal = new()
	{
		_dialogInput = "...",
		_dialogKey = " : Dungeon Portal",
		_dialogUI = DialogUIPrompt._commnet,
		facepic = null,
		_dialogSelections = []
	};

	public string SelDPortalReturnText = "Return";

	private readonly DialogSelection _selDPortalReturn = new()
	{
		_selectionCaption = "Return",
		_setDialogIndex = 2,
		_selectionIcon = HB.Sprites["BackIco"]
	};

	/// <summary>
	/// Init reads this for every dialog, so a different sprite has to be assigned before Init runs.
	/// </summary>
	public Sprite Facepic = HB.Sprites["Nokia_3310"];

	/// <summary>
	/// Each tag number matches the branch's position in the array Init assigns, so the tag shows
	/// the index that selections use.
	/// </summary>
	private readonly DialogBranch _braIntro = new()
	{
		_dialogIndexTag = " : Branch #0 - Intro",
		dialogs = []
	};

	private readonly DialogBranch _braExit = new()
	{
		_dialogIndexTag = " : Branch #1 - Exit",
		dialogs = []
	};

	private readonly DialogBranch _braMain = new()
	{
		_dialogIndexTag = " : Branch #2 - Main",
		dialogs = []
	};

	private readonly DialogBranch _braVanity = new()
	{
		_dialogIndexTag = " : Branch #3 - Vanity Mirror",
		dialogs = []
	};

	private readonly DialogBranch _braWPortal = new()
	{
		_dialogIndexTag = " : Branch #4 - World Portal",
		dialogs = []
	};

	private readonly DialogBranch _braStorage = new()
	{
		_dialogIndexTag = " : Branch #5 - Storage",
		dialogs = []
	};

	private readonly DialogBranch _braDPortal = new()
	{
		_dialogIndexTag = " : Branch #6 - Dungeon Portal",
		dialogs = []
	};

	/// <summary>
	/// Created as a Unity ScriptableObject when the Number is constructed; Init only fills it.
	/// </summary>
	public readonly ScriptableDialogData DialogData = ScriptableObject.CreateInstance<ScriptableDialogData>();

	/// <summary>
	/// Call once, after Name and the texts are set. Each call prefixes keys and tags with Name
	/// again and reassigns every selection and dialog array.
	/// </summary>
	public void Init()
	{
		// Captions are copied by value, so later edits to the public text fields have no effect
		// until Init runs again.
		_selIntroExit._selectionCaption = SelIntroExitText;
		SelExit._selectionCaption = SelExitText;
		_selVanity._selectionCaption = SelVanityText;
		_selVanityReturn._selectionCaption = SelVanityReturnText;
		_selWPortal._selectionCaption = SelWPortalText;
		_selWPortalReturn._selectionCaption = SelWPortalReturnText;
		_selStorage._selectionCaption = SelStorageText;
		_selStorageReturn._selectionCaption = SelStorageReturnText;
		_selDPortal._selectionCaption = SelDPortalText;
		_selDPortalReturn._selectionCaption = SelDPortalReturnText;

		_diaIntro._dialogKey = Name + _diaIntro._dialogKey;
		_diaIntro._dialogInput = DiaIntroText;
		// The intro and main dialogs share the same vanity, world portal, storage and dungeon
		// portal selection instances; only the exit entry differs.
		_diaIntro._dialogSelections =
		[
			_selIntroExit,
			_selVanity,
			_selWPortal,
			_selStorage,
			_selDPortal
		];
		_diaIntro.facepic = Facepic;

		// The exit dialog keeps its empty selection list.
		_diaExit._dialogKey = Name + _diaExit._dialogKey;
		_diaExit._dialogInput = DiaExitText;
		_diaExit.facepic = Facepic;

		_diaMain._dialogKey = Name + _diaMain._dialogKey;
		_diaMain._dialogInput = DiaMainText;
		_diaMain._dialogSelections =
		[
			SelExit,
			_selVanity,
			_selWPortal,
			_selStorage,
			_selDPortal
		];
		_diaMain.facepic = Facepic;

		_diaVanity._dialogKey = Name + _diaVanity._dialogKey;
		_diaVanity._dialogInput = DiaVanityText;
		_diaVanity._dialogSelections =
		[
			_selVanityReturn
		];
		_diaVanity.facepic = Facepic;

		_diaWPortal._dialogKey = Name + _diaWPortal._dialogKey;
		_diaWPortal._dialogInput = DiaWPortalText;
		_diaWPortal._dialogSelections =
		[
			_selWPortalReturn
		];
		_diaWPortal.facepic = Facepic;

		_diaStorage._dialogKey = Name + _diaStorage._dialogKey;
		_diaStorage._dialogInput = DiaStorageText;
		_diaStorage._dialogSelections =
		[
			_selStorageReturn
		];
		_diaStorage.facepic = Facepic;

		_diaDPortal._dialogKey = Name + _diaDPortal._dialogKey;
		_diaDPortal._dialogInput = DiaDPortalText;
		_diaDPortal._dialogSelections =
		[
			_selDPortalReturn
		];
		_diaDPortal.facepic = Facepic;

		// With the default Name this tag becomes 'Homebrewery Phone : Branch #0 - Intro'.
		_braIntro._dialogIndexTag = Name + _braIntro._dialogIndexTag;
		_braIntro.dialogs =
		[
			_diaIntro
		];

		_braExit._dialogIndexTag = Name + _braExit._dialogIndexTag;
		_braExit.dialogs =
		[
			_diaExit
		];

		_braMain._dialogIndexTag = Name + _braMain._dialogIndexTag;
		_braMain.dialogs = [_diaMain];

		_braVanity._dialogIndexTag = Name + _braVanity._dialogIndexTag;
		_braVanity.dialogs =
		[
			_diaVanity
		];

		_braWPortal._dialogIndexTag = Name + _braWPortal._dialogIndexTag;
		_braWPortal.dialogs =
		[
			_diaWPortal
		];

		_braStorage._dialogIndexTag = Name + _braStorage._dialogIndexTag;
		_braStorage.dialogs =
		[
			_diaStorage
		];

		_braDPortal._dialogIndexTag = Name + _braDPortal._dialogIndexTag;
		_braDPortal.dialogs =
		[
			_diaDPortal
		];

		// The asset name joins Name and the suffix, for example 'Homebrewery Phone_DialogData'.
		DialogData.name = Name + "_DialogData";
		DialogData._nameTag = Name;

		List<AudioClip> internalClips = [];

		// Tries ten clip names ending in Phone-00 through Phone-09, since the index follows a
		// literal 0. Any clip that is missing or has no internal audio is skipped.
		for (var i = 0; i < 10; i++)
		{
			if (SFXFile.TryGetSFXFile($"Galrenex-Homebrewery-SFX-Phone-0{i}", out SFXFile sfxFile) &&
			    sfxFile.TryGetInternalAudioClip(out AudioClip audioClip))
				internalClips.Add(audioClip);
		}

		// If no clip was found, an error is logged and the voice sounds become an empty array
		// rather than being left unset.
		if (internalClips.Count == 0)
		{
			HB.Log("[NoPhoneBeeps] Encountered an issue setting SFX for Phone Number object, are the MP3 files missing?",
				Level.Error);
			DialogData._voxSounds = [];
		}
		else DialogData._voxSounds = [.. internalClips];

		DialogData._voxSpeed = 0.1f;

		DialogData._introductionBranches = null;
		// Array order is what navigation depends on: positions 0 to 6 must stay aligned with the
		// _setDialogIndex values of the selections above.
		DialogData._dialogBranches =
		[
			_braIntro, _braExit, _braMain, _braVanity, _braWPortal, _braStorage, _braDPortal
		];
	}
}
