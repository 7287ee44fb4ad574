// Stand-in for the game's ScriptableObject assets (Assembly-CSharp): items, races, renders, conditions, dialogs, shops.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ScriptableItem : ScriptableObject
{
    public string _itemName = "New Item";
    public string _itemDescription = "";
    public Sprite _itemIcon;
    public ItemType _itemType;
    public ItemRarity _itemRarity;
    public SortTag _itemSortTag;
    public int _maxStackAmount = 1;
    public int _vendorCost;
    public bool _destroyOnDrop;
}

public class ScriptableEquipment : ScriptableItem
{
    public ItemEquipType _equipType;
    public int _equipmentLevel = 1;
    public ScriptableItemStatTable _statTable;
    public float _statBonusPercent;
    public StatStruct _bonusStatArray;
    public ItemCost _equipEnchantCost;
    public SkillBonus[] _equipSkillBonuses;
    public WeaponTypeBonus[] _equipWeaponTypeBonuses;
    public EquipCondition_Activation _equipConditionActivation;
    public ScriptableLogicCurveTable _logicCurveTable;

    /// <summary>Sets the vendor price from level and rarity.</summary>
    public void Set_ItemValue() => _vendorCost = Mathf.Max(1, _equipmentLevel * 10 * ((int)_itemRarity + 1));
}

public class ScriptableArmor : ScriptableEquipment
{
    public bool _canDyeArmor = true;
    public ColorAdjustShader_Profile _colorAdjustParams = new();
    public Texture2D _armorTexture;
}

public class ScriptableHelm : ScriptableArmor
{
    public ScriptableArmorRender _helmRender;
    public Mesh _helmOverrideMesh;
    public float _blendHelmValue;
    public bool _useHelmHairDisplay, _isFullHelm, _hideEars, _hideMisc;
}

public class ScriptableCape : ScriptableArmor { }

public class ScriptableChestpiece : ScriptableArmor
{
    public enum ShoulderPadDisplayType : byte { None, Standard, Left, Right }
    public ScriptableArmorRender _chestRenderDisplay, _robeSkirtRender, _armCuffRender, _hipMeshDisplay;
    public Mesh _neckCollarMesh, _shoulderpadMesh;
    public Texture2D _legOverlayTexture, _boobOverrideTexture, _neckCollarTexture, _chestRenderTexture, _chestRenderBoobTexture;
    public Texture2D _robeSkirtTexture, _shoulderpadTexture, _hipMeshTexture;
    public bool _lockBoobs, _disableJiggleBoobBones, _textureArms;
    public ShoulderPadDisplayType _shoulderPadDisplayType;
}

public class ScriptableLeggings : ScriptableArmor
{
    public ScriptableArmorRender _legPieceRender_01, _legPieceRender_02, _legPieceRender_03, _legPieceRender_04;
    public Texture2D _legPieceTexture_01, _legPieceTexture_02, _legPieceTexture_03, _legPieceTexture_04;
    public bool _textureUpperLegOnly, _textureFeet;
}

public class ScriptableRing : ScriptableArmor { }

public class ScriptableShield : ScriptableEquipment
{
    public Mesh _shieldMesh;
    public Texture2D _shieldTexture;
    public ColorAdjustShader_Profile _textureColorAdjust = new();
}

public class ScriptableWeapon : ScriptableEquipment
{
    public ScriptableWeaponType weaponType;
    public Mesh weaponMesh;
    public Texture2D weaponTexture;
    public ColorAdjustShader_Profile _textureColorAdjust = new();
    public float _damageBonusRange = 1f;
    public ScriptableWeaponProjectileSet _weaponProjectileSet;
    public ScriptableCombatElement _combatElement;
    public ConditionSlot _weaponConditionSlot;
    public AudioClip _uniqueWeaponTakeOutSfx, _uniqueWeaponSwingSfx;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Color[] Get_TrailColors() => new[] { Color.white, Color.grey };
}

public class ScriptableTradeItem : ScriptableItem { }

/// <summary>Items used from the inventory.</summary>
public abstract class ScriptableConsumable : ScriptableItem
{
    public GameObject _consumableObject;
    public bool _unperishable;
    public float _consumableCooldown = 1f;

    public abstract bool CanUseConsumable(bool _isButtonPrompt);
    public abstract void Use_Consumable(StatusEntity _statusEntity);
}

public class ScriptableStatusConsumable : ScriptableConsumable
{
    public int _healthApply;
    public bool _zoneTypeRestriction;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool CanUseConsumable(bool _isButtonPrompt)
    {
        if (!_zoneTypeRestriction || !Player._mainPlayer || Player._mainPlayer._playerZoneType != ZoneType.Safe) return true;
        if (_isButtonPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Can't use that here");
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        if (_healthApply > 0) _statusEntity.Add_Health(_healthApply);
    }
}

public class ScriptableArmorDye : ScriptableConsumable
{
    public ColorAdjustShader_Profile _dyeParams = new();

    /// <summary>A dye needs dyeable armour worn.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool CanUseConsumable(bool _isButtonPrompt)
    {
        RaceModelEquipDisplay display = Player._mainPlayer ? Player._mainPlayer._pVisual._playerRaceModel._equipDisplay : null;
        if (display && display.Has_DyeableArmor()) return true;
        if (_isButtonPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("No dyeable armor equipped");
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        RaceModelEquipDisplay display = _statusEntity._isPlayer._pVisual._playerRaceModel._equipDisplay;
        display._setArmorDye = this;
        display._dyeIndex = Array.IndexOf(GameManager._current._statLogics._armorDyes, this);
    }
}

public class ScriptablePlayerRace : ScriptableObject
{
    public string _raceName;
    public GameObject _raceModel;
    public Mesh[] _hairStyleMeshes = Array.Empty<Mesh>();
    public EyeTextureGroup[] _eyeTextures = Array.Empty<EyeTextureGroup>();
    public MouthTextureGroup[] _mouthTextures = Array.Empty<MouthTextureGroup>();
    public SkinTextureGroup[] _skinTextureGroups = Array.Empty<SkinTextureGroup>();
    public bool _disableEarSelector, _disableMouthSelector;
    public int _headMaterialIndex, _bodyMaterialIndex = 1, _upperLegMaterialIndex = 2, _lowerLegMaterialIndex = 3;
    public int _armMaterialIndex, _armMaterialIndex_2, _feetMaterialIndex;
    public bool _useArmMaterialIndex_2, _useFeetMaterialIndex, _muzzleWeightIsHead, _feetUseThighWeights;
    public RaceDisplayParams _raceDisplayParams = new();

    /// <summary>Keeps a profile's choices inside this race's options and ranges.</summary>
    public PlayerAppearance_Profile Init_ParamsCheck(PlayerAppearance_Profile _profile)
    {
        _profile._setHairStyle = Mathf.Clamp(_profile._setHairStyle, 0, Mathf.Max(0, _hairStyleMeshes.Length - 1));
        _profile._setEye = Mathf.Clamp(_profile._setEye, 0, Mathf.Max(0, _eyeTextures.Length - 1));
        _profile._setMouth = Mathf.Clamp(_profile._setMouth, 0, Mathf.Max(0, _mouthTextures.Length - 1));
        _profile._setTexture = Mathf.Clamp(_profile._setTexture, 0, Mathf.Max(0, _skinTextureGroups.Length - 1));
        _profile._heightWeight = Mathf.Clamp(_profile._heightWeight, _raceDisplayParams._heightRange.x, _raceDisplayParams._heightRange.y);
        _profile._widthWeight = Mathf.Clamp(_profile._widthWeight, _raceDisplayParams._widthRange.x, _raceDisplayParams._widthRange.y);
        return _profile;
    }
}

public class ScriptableArmorRender : ScriptableObject
{
    public RaceArmorRender[] _raceArmorRenders = Array.Empty<RaceArmorRender>();
    public bool _useThighBlendshape;
}

public class ScriptableWeaponType : ScriptableObject
{
    public string _weaponTypeClassTag;
    public int _backWeaponIndex;
}

public class ScriptableWeaponProjectileSet : ScriptableObject { }
public class ScriptableCombatElement : ScriptableObject { }
public class ScriptableSkill : ScriptableObject { }

public class ScriptableQuest : ScriptableObject
{
    public string _questName;
    public ScriptableItem _questItem;
    public int _questItemAmount = 1;
}

public class ScriptableItemStatTable : ScriptableObject
{
    public float _scaleRange = 1f;
}

public class ScriptableLogicCurveTable : ScriptableObject
{
    public AnimationCurve _weaponDamageCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
}

/// <summary>Game-wide numbers: base stats and the dye list.</summary>
public class ScriptableStatLogics : ScriptableObject
{
    public float _baseMoveSpeed = 22f;
    public ScriptableLogicCurveTable _logicCurveTable;
    public ScriptableArmorDye[] _armorDyes = Array.Empty<ScriptableArmorDye>();
}

public class ScriptableCondition : ScriptableObject
{
    public int _conditionID;
    public string _conditionName;
}

public class ScriptableStatusCondition : ScriptableCondition
{
    public int _healthChangePerTick = -1;

    /// <summary>Starts this condition on the target; each tick changes its health.</summary>
    public void Apply_ConditionToEntity(StatusEntity _targetEntity, StatusEntity _sourceEntity, int _rank, float _duration, float _powerBonus)
        => _targetEntity.Add_Condition(this, Mathf.Max(1f, _duration + _powerBonus));
}

public class ScriptableMapData : ScriptableObject
{
    public string _mapName;
    public string _subScene;
}

public class ScriptableShopkeep : ScriptableObject
{
    public string _shopName;
    public ShopkeepItemTable[] _shopkeepItemTables = Array.Empty<ShopkeepItemTable>();
    public ShopKeeperType _shopkeepType;
}

public class ScriptableDialogData : ScriptableObject
{
    public string _nameTag;
    public AudioClip[] _voxSounds = Array.Empty<AudioClip>();
    public float _voxSpeed = 0.1f;
    public DialogBranch[] _introductionBranches = Array.Empty<DialogBranch>();
    public DialogBranch[] _dialogBranches = Array.Empty<DialogBranch>();
    public ScriptableShopkeep _scriptableShopkeep;
}
