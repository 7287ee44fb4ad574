/*
 * Harmony postfixes on ItemMenuCell add extra buttons to the item prompt window: un-dyeing,
 * reverting, dyeing a single gear slot or the eyes and mouth, and showing off an item.
 * Cell_OnAwake creates each button once by cloning the equip button and stores it in a static
 * field, so every cell shares the same buttons. Init_ItemPromptWindow records the cell being
 * opened in _instance, hides both sub-menus and rewires the use button. For a ScriptableArmorDye,
 * the use button opens the dye sub-menu instead of using the item. The click handlers read
 * _instance's selected entry and apply profiles through CharDisplayManager._local and
 * CT.DyeColorOut, so they only act once a prompt window has been initialized.
 */
using System.Runtime.CompilerServices;
using Homebrewery.Code.Component;
using Homebrewery.Code.Enums;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace Homebrewery.Patches;

[HarmonyPatch(typeof(ItemMenuCell))]
static class ItemMenuCell_Patches
{
	/// <summary>
	/// Cell whose prompt window was opened most recently. It stays null until the first
	/// Init_ItemPromptWindow call, so every handler that checks it does nothing before then.
	/// </summary>
	private static ItemMenuCell _instance;
	
	[HarmonyPatch(nameof(ItemMenuCell.Cell_OnAwake))]
	[HarmonyPostfix, HarmonyWrapSafe]
	private static void Cell_OnAwakePatch(ItemMenuCell __instance)
	{
		// Each button is created only while its static field is null. The first cell to wake
		// therefore builds all of them under its own equip button's parent, and later cells skip
		// these blocks. The Cancel_ItemPromptWindow listeners stay bound to that first cell.
		if (_undyeButton == null)
		{
			_undyeButton = CloneButton(__instance, "HB_undyeButton", "Un-Dye...");
			// This button only swaps which buttons are visible, so it has no close listener,
			// unlike the buttons that perform an action.
			_undyeButton.onClick.AddListener(PromptButton_UnDyeOption);
		}
		if (_undyeAllGearButton == null)
		{
			_undyeAllGearButton = CloneButton(__instance, "HB_undyeAllButton", "All Gear");
			_undyeAllGearButton.onClick.AddListener(PromptButton_UnDyeAllGear);
			// The action listener is added before the close listener, so the action is registered
			// first.
			_undyeAllGearButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_revertDyeButton == null)
		{
			_revertDyeButton = CloneButton(__instance, "HB_revertDyeButton", "Revert");
			_revertDyeButton.onClick.AddListener(PromptButton_RevertDye);
			_revertDyeButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_undyeHelmButton == null)
		{
			_undyeHelmButton = CloneButton(__instance, "HB_undyeHelmButton", "Helm");
			_undyeHelmButton.onClick.AddListener(PromptButton_UnDyeHelm);
			_undyeHelmButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_undyeCapeButton == null)
		{
			_undyeCapeButton = CloneButton(__instance, "HB_undyeCapeButton", "Cape");
			_undyeCapeButton.onClick.AddListener(PromptButton_UnDyeCape);
			_undyeCapeButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_undyeChestpieceButton == null)
		{
			_undyeChestpieceButton = CloneButton(__instance, "HB_undyeChestpieceButton", "Chest");
			_undyeChestpieceButton.onClick.AddListener(PromptButton_UnDyeChest);
			_undyeChestpieceButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_undyeLeggingsButton == null)
		{
			_undyeLeggingsButton = CloneButton(__instance, "HB_undyeLeggingsButton", "Legs");
			_undyeLeggingsButton.onClick.AddListener(PromptButton_UnDyeLegs);
			_undyeLeggingsButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_undyeEyesButton == null)
		{
			_undyeEyesButton = CloneButton(__instance, "HB_undyeEyesButton", "Eyes");
			_undyeEyesButton.onClick.AddListener(PromptButton_UnDyeEyes);
			_undyeEyesButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_undyeMouthButton == null)
		{
			_undyeMouthButton = CloneButton(__instance, "HB_undyeMouthButton", "Mouth");
			_undyeMouthButton.onClick.AddListener(PromptButton_UnDyeMouth);
			_undyeMouthButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeAllGearButton == null)
		{
			_dyeAllGearButton = CloneButton(__instance, "HB_dyeAllButton", "All Gear");
			_dyeAllGearButton.onClick.AddListener(PromptButton_DyeAllGear);
			_dyeAllGearButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeHelmButton == null)
		{
			_dyeHelmButton = CloneButton(__instance, "HB_dyeHelmButton", "Just Helm");
			_dyeHelmButton.onClick.AddListener(PromptButton_DyeHelm);
			_dyeHelmButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeCapeButton == null)
		{
			_dyeCapeButton = CloneButton(__instance, "HB_dyeCapeButton", "Just Cape");
			_dyeCapeButton.onClick.AddListener(PromptButton_DyeCape);
			_dyeCapeButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeChestpieceButton == null)
		{
			_dyeChestpieceButton = CloneButton(__instance, "HB_dyeChestpieceButton", "Just Chest");
			_dyeChestpieceButton.onClick.AddListener(PromptButton_DyeChest);
			_dyeChestpieceButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeLeggingsButton == null)
		{
			_dyeLeggingsButton = CloneButton(__instance, "HB_dyeLeggingsButton", "Just Legs");
			_dyeLeggingsButton.onClick.AddListener(PromptButton_DyeLegs);
			_dyeLeggingsButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeEyesButton == null)
		{
			_dyeEyesButton = CloneButton(__instance, "HB_dyeEyesButton", "Dye Eyes?");
			_dyeEyesButton.onClick.AddListener(PromptButton_DyeEyes);
			_dyeEyesButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_dyeMouthButton == null)
		{
			_dyeMouthButton = CloneButton(__instance, "HB_dyeMouthButton", "Dye Mouth?");
			_dyeMouthButton.onClick.AddListener(PromptButton_DyeMouth);
			_dyeMouthButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		if (_showItemButton == null)
		{
			_showItemButton = CloneButton(__instance, "HB_showItemButton", "Show Off");
			_showItemButton.onClick.AddListener(PromptButton_ShowItem);
			_showItemButton.onClick.AddListener(__instance.Cancel_ItemPromptWindow);
		}
		
		// Instantiate with a parent appends each clone after the existing children, so cancel is
		// moved back to the end to stay after every added button.
		__instance._cancelButton.transform.SetAsLastSibling();
	}
	
	/// <summary>
	/// Copies the equip button's GameObject under the same parent, renames it and relabels it
	/// through the first Text found in it or its children. The clone is expected to carry a Button
	/// and a Text.
	/// </summary>
	private static Button CloneButton(ItemMenuCell itemMenuCell, string name, string label)
	{
		GameObject newObj = Object.Instantiate(itemMenuCell._equipButton.gameObject, itemMenuCell._equipButton.transform.parent);
		newObj.name = name;
		Button btn = newObj.GetComponent<Button>();
		Text text = newObj.GetComponentInChildren<Text>();
		text.text = label;
		return btn;
	}
	
	/// <summary>
	/// All button fields are static and shared by every ItemMenuCell. A null field means
	/// Cell_OnAwake has not built that button yet.
	/// </summary>
	private static Button _showItemButton;
	private static Button _undyeButton;
	
	private static Button _undyeAllGearButton;
	private static Button _revertDyeButton;
	
	private static Button _undyeHelmButton;
	private static Button _undyeCapeButton;
	private static Button _undyeChestpieceButton;
	private static Button _undyeLeggingsButton;
	private static Button _undyeEyesButton;
	private static Button _undyeMouthButton;
	
	private static Button _dyeAllGearButton;
	private static Button _dyeHelmButton;
	private static Button _dyeCapeButton;
	private static Button _dyeChestpieceButton;
	private static Button _dyeLeggingsButton;
	private static Button _dyeEyesButton;
	private static Button _dyeMouthButton;
	
	private static void PromptButton_UnDyeOption()
	{
		if (_instance == null)
			return;
		// The sub-menu opens only when all nine buttons exist; if any one is null, the click
		// changes nothing.
		if (_undyeAllGearButton != null && _revertDyeButton != null && _undyeHelmButton != null && _undyeCapeButton != null && _undyeChestpieceButton != null && _undyeLeggingsButton != null && _undyeEyesButton != null && _undyeMouthButton != null && _showItemButton != null)
		{
			_instance._useButton.gameObject.SetActive(false);
			_instance._dropButton.gameObject.SetActive(false);
			
			_undyeAllGearButton.gameObject.SetActive(true);
			_revertDyeButton.gameObject.SetActive(true);
			
			_undyeHelmButton.gameObject.SetActive(true);
			_undyeCapeButton.gameObject.SetActive(true);
			_undyeChestpieceButton.gameObject.SetActive(true);
			_undyeLeggingsButton.gameObject.SetActive(true);
			_undyeEyesButton.gameObject.SetActive(true);
			_undyeMouthButton.gameObject.SetActive(true);
			
			// Show Off is hidden while a sub-menu is open, and Init_ItemPromptWindow turns it back
			// on.
			_showItemButton.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Resets helm, cape, chest and legs to the default profile; eyes and mouth are left as they
	/// are. The CT call gets 0 as its slot argument, not a single Folder value.
	/// </summary>
	private static void PromptButton_UnDyeAllGear()
	{
		if (_instance == null)
			return;
		CharDisplayManager._local.SetSlotDye(Folder.Helm, CharDisplayManager._defaultColorAdjust);
		CharDisplayManager._local.SetSlotDye(Folder.Cape, CharDisplayManager._defaultColorAdjust);
		CharDisplayManager._local.SetSlotDye(Folder.Chestpiece, CharDisplayManager._defaultColorAdjust);
		CharDisplayManager._local.SetSlotDye(Folder.Leggings, CharDisplayManager._defaultColorAdjust);
		CT.DyeColorOut(0, CharDisplayManager._defaultColorAdjust);
	}
	/// <summary>
	/// Reapplies the profile held in the main player's equip display _setArmorDye to the same four
	/// armor slots. Eyes and mouth are not touched.
	/// </summary>
	private static void PromptButton_RevertDye()
	{
		if (_instance == null)
			return;
		CharDisplayManager._local.SetSlotDye(Folder.Helm, Player._mainPlayer._pVisual._playerRaceModel._equipDisplay._setArmorDye._dyeParams);
		CharDisplayManager._local.SetSlotDye(Folder.Cape, Player._mainPlayer._pVisual._playerRaceModel._equipDisplay._setArmorDye._dyeParams);
		CharDisplayManager._local.SetSlotDye(Folder.Chestpiece, Player._mainPlayer._pVisual._playerRaceModel._equipDisplay._setArmorDye._dyeParams);
		CharDisplayManager._local.SetSlotDye(Folder.Leggings, Player._mainPlayer._pVisual._playerRaceModel._equipDisplay._setArmorDye._dyeParams);
		CT.DyeColorOut(0, Player._mainPlayer._pVisual._playerRaceModel._equipDisplay._setArmorDye._dyeParams);
	}
	
	/// <summary>
	/// The per-slot un-dye handlers call DyeThis directly with the default profile and do not check
	/// _instance, unlike the dye handlers.
	/// </summary>
	private static void PromptButton_UnDyeHelm()
	{
		DyeThis(Folder.Helm, CharDisplayManager._defaultColorAdjust);
	}
	private static void PromptButton_UnDyeCape()
	{
		DyeThis(Folder.Cape, CharDisplayManager._defaultColorAdjust);
	}
	private static void PromptButton_UnDyeChest()
	{
		DyeThis(Folder.Chestpiece, CharDisplayManager._defaultColorAdjust);
	}
	private static void PromptButton_UnDyeLegs()
	{
		DyeThis(Folder.Leggings, CharDisplayManager._defaultColorAdjust);
	}
	private static void PromptButton_UnDyeEyes()
	{
		DyeThis(Folder.Eyes, CharDisplayManager._defaultColorAdjust);
	}
	private static void PromptButton_UnDyeMouth()
	{
		DyeThis(Folder.Mouth, CharDisplayManager._defaultColorAdjust);
	}
	
	/// <summary>
	/// Replaces the normal use action for dye items. The Unity bool conversion on the entry is
	/// false for a null or destroyed object, and the type test exits for any item that is not a
	/// ScriptableArmorDye.
	/// </summary>
	private static void PromptButton_UseDyeOverride()
	{
		if (_instance == null)
			return;
		if (!_instance._selectedItemListDataEntry || _instance._selectedItemListDataEntry._scriptableItem is not ScriptableArmorDye)
			return;
		if (_undyeButton != null && _dyeAllGearButton != null && _dyeHelmButton != null && _dyeCapeButton != null && _dyeChestpieceButton != null && _dyeLeggingsButton != null && _dyeEyesButton != null && _dyeMouthButton != null && _showItemButton != null)
		{
			_instance._useButton.gameObject.SetActive(false);
			_instance._dropButton.gameObject.SetActive(false);

			// The Un-Dye entry button is hidden here so the two sub-menus are not offered at once.
			_undyeButton.gameObject.SetActive(false);
			
			_dyeAllGearButton.gameObject.SetActive(true);
			
			_dyeHelmButton.gameObject.SetActive(true);
			_dyeCapeButton.gameObject.SetActive(true);
			_dyeChestpieceButton.gameObject.SetActive(true);
			_dyeLeggingsButton.gameObject.SetActive(true);
			_dyeEyesButton.gameObject.SetActive(true);
			_dyeMouthButton.gameObject.SetActive(true);
			
			_showItemButton.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// All Gear falls back to the cell's own PromptButton_UseItem, so the game's normal use of the
	/// dye applies it. The dye check is repeated in case the selection changed after the sub-menu
	/// opened.
	/// </summary>
	private static void PromptButton_DyeAllGear()
	{
		if (_instance == null)
			return;
		if (!_instance._selectedItemListDataEntry || _instance._selectedItemListDataEntry._scriptableItem is not ScriptableArmorDye)
			return;
		_instance.PromptButton_UseItem();
	}
	
	private static void PromptButton_DyeHelm()
	{
		DyeThisUsingMe(Folder.Helm);
	}
	private static void PromptButton_DyeCape()
	{
		DyeThisUsingMe(Folder.Cape);
	}
	private static void PromptButton_DyeChest()
	{
		DyeThisUsingMe(Folder.Chestpiece);
	}
	private static void PromptButton_DyeLegs()
	{
		DyeThisUsingMe(Folder.Leggings);
	}
	private static void PromptButton_DyeEyes()
	{
		DyeThisUsingMe(Folder.Eyes);
	}
	private static void PromptButton_DyeMouth()
	{
		DyeThisUsingMe(Folder.Mouth);
	}
	
	/// <summary>
	/// Takes the profile from the selected dye itself. Nothing happens without a selection or when
	/// the selected item is not a ScriptableArmorDye.
	/// </summary>
	private static void DyeThisUsingMe(Folder slot)
	{
		if (_instance == null)
			return;
		if (!_instance._selectedItemListDataEntry || _instance._selectedItemListDataEntry._scriptableItem is not ScriptableArmorDye sArmor)
			return;
		DyeThis(slot, sArmor._dyeParams);
	}
	
	
	/// <summary>
	/// The four armor slots go through SetSlotDye, while eyes and mouth use their own recolour
	/// calls. Every handled slot is then also passed to CT.DyeColorOut. Any other Folder value
	/// matches no case and does nothing.
	/// </summary>
	private static void DyeThis(Folder slot, ColorAdjustShader_Profile dyeParams)
	{
		switch (slot)
		{
			case Folder.Cape:
			case Folder.Chestpiece:
			case Folder.Helm:
			case Folder.Leggings:
				CharDisplayManager._local.SetSlotDye(slot, dyeParams);
				CT.DyeColorOut(slot, dyeParams);
				break;
			case Folder.Eyes:
				CharDisplayManager._local.RecolourEyes(dyeParams);
				CT.DyeColorOut(slot, dyeParams);
				break;
			case Folder.Mouth:
				CharDisplayManager._local.RecolourMouth(dyeParams);
				CT.DyeColorOut(slot, dyeParams);
				break;
		}
	}
	
	private static void PromptButton_ShowItem()
	{
		if (_instance == null)
			return;
		// The emote is sent only with a selected entry and while _bufferCommandRequest is false.
		// It carries the selected item's name.
		if (_instance._selectedItemListDataEntry && !_instance._bufferCommandRequest)
			_instance._mainPlayer._pVisual.Cmd_ShowItemEmote(_instance._selectedItemListDataEntry._itemData._itemName);
	}
	
	/// <summary>
	/// Runs after the game's own window setup on every open, so the extra buttons are reset on top
	/// of whatever the game has already set.
	/// </summary>
	[HarmonyPatch(nameof(ItemMenuCell.Init_ItemPromptWindow))]
	[HarmonyPostfix, HarmonyWrapSafe]
	private static void Init_ItemPromptWindowPatch(ItemMenuCell __instance)
	{
		// Saving the cell here is what lets the static click handlers reach its selection and
		// buttons.
		_instance = __instance;
		// Both sub-menus are hidden on every open so one left open from the previous item does not
		// carry over. Each group is checked as a whole: if any button in it is null, that group is
		// left untouched.
		if (_dyeAllGearButton != null && _dyeHelmButton != null && _dyeCapeButton != null && _dyeChestpieceButton != null && _dyeLeggingsButton != null && _dyeEyesButton != null && _dyeMouthButton != null)
		{
			_dyeAllGearButton.gameObject.SetActive(false);
			
			_dyeHelmButton.gameObject.SetActive(false);
			_dyeCapeButton.gameObject.SetActive(false);
			_dyeChestpieceButton.gameObject.SetActive(false);
			_dyeLeggingsButton.gameObject.SetActive(false);
			_dyeEyesButton.gameObject.SetActive(false);
			_dyeMouthButton.gameObject.SetActive(false);
		}
		if (_undyeAllGearButton != null && _revertDyeButton != null && _undyeHelmButton != null && _undyeCapeButton != null && _undyeChestpieceButton != null && _undyeLeggingsButton != null && _undyeEyesButton != null && _undyeMouthButton != null)
		{
			_undyeAllGearButton.gameObject.SetActive(false);
			_revertDyeButton.gameObject.SetActive(false);
			
			_undyeHelmButton.gameObject.SetActive(false);
			_undyeCapeButton.gameObject.SetActive(false);
			_undyeChestpieceButton.gameObject.SetActive(false);
			_undyeLeggingsButton.gameObject.SetActive(false);
			_undyeEyesButton.gameObject.SetActive(false);
			_undyeMouthButton.gameObject.SetActive(false);
		}
		if (_undyeButton != null)
		{
			_undyeButton.gameObject.SetActive(false);
		}
		// Both branches clear the use button's listeners first, so they never pile up across
		// opens. Example: after opening a dye, the use button holds only
		// PromptButton_UseDyeOverride. Opening a potion next removes it and restores use followed
		// by close.
		if (_instance._selectedItemListDataEntry._scriptableItem is ScriptableArmorDye)
		{
			//Dye
			_instance._useButton.onClick.RemoveAllListeners();
			// The use button no longer consumes the dye and gets no close listener, so the window
			// stays open for the sub-menu.
			_instance._useButton.onClick.AddListener(PromptButton_UseDyeOverride); // Go into Dyeing menu
			if (_undyeButton != null)
			{
				_undyeButton.gameObject.SetActive(true);
			}
		}
		else
		{
			// The game's use-then-close behaviour is re-added explicitly because the earlier dye
			// branch may have replaced it.
			_instance._useButton.onClick.RemoveAllListeners();
			_instance._useButton.onClick.AddListener(_instance.PromptButton_UseItem);
			_instance._useButton.onClick.AddListener(_instance.Cancel_ItemPromptWindow);
		}
		// Re-shown on every open because both sub-menu handlers hide it.
		if (_showItemButton != null)
		{
			_showItemButton.gameObject.SetActive(true);
		}
	}
}
