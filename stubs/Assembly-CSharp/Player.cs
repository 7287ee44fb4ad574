// Stand-in for the game's player and its parts (Assembly-CSharp); one machine is host and client.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

public class Player : NetworkBehaviour
{
    public static Player _mainPlayer;

    public string _nickname = "";
    public string _steamID = "";
    public GameCondition _currentGameCondition;
    public bool _inChat, _inUI, _bufferingStatus;
    public float _currentHurtBuffer;
    public ZoneType _playerZoneType;
    public MapInstance _playerMapInstance;
    public string _recalledMapInstance = "", _recalledMapInstanceName = "";
    public bool _isDead;
    public GameObject _nameTagObject;

    public PlayerMove _pMove;
    public PlayerVisual _pVisual;
    public PlayerSound _pSound;
    public PlayerCombat _pCombat;
    public PlayerCasting _pCasting;
    public PlayerStats _pStats;
    public PlayerPvp _pPvp;
    public PlayerInteract _pInteract;
    public PlayerInventory _pInventory;
    public PlayerEquipment _pEquipment;
    public ChatBehaviour _chatBehaviour;
    public StatusEntity _statusEntity;

    /// <summary>
    /// These Network_ setters only store the value. A Mirror SyncVar setter also marks the field
    /// dirty, so that the server sends it to clients, and it runs any hook.
    /// </summary>
    public string Network_steamID { get => _steamID; set => _steamID = value; }
    public MapInstance Network_playerMapInstance { get => _playerMapInstance; set => _playerMapInstance = value; }
    public ZoneType Network_playerZoneType
    {
        get => _playerZoneType;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _playerZoneType = value;
    }

    /// <summary>Wires the player's parts, which the prefab holds on the same object; the local one is the main player.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        _pMove = GetComponent<PlayerMove>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pCombat = GetComponent<PlayerCombat>();
        _pCasting = GetComponent<PlayerCasting>();
        _pStats = GetComponent<PlayerStats>();
        _pPvp = GetComponent<PlayerPvp>();
        _pInteract = GetComponent<PlayerInteract>();
        _pInventory = GetComponent<PlayerInventory>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _chatBehaviour = GetComponent<ChatBehaviour>();
        _statusEntity = GetComponent<StatusEntity>();
        // In Mirror, isLocalPlayer becomes true only after the object is spawned, which is after
        // Awake, so a check here would see false. In this stub, GamePrefabs.Player sets the flag
        // on the object while it is still inactive, so this Awake already sees it.
        if (isLocalPlayer) _mainPlayer = this;
    }

    private void Update() => Handle_NameTagDisplay();

    /// <summary>Shows the name tag while the local player is near.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_NameTagDisplay()
    {
        if (!_nameTagObject || !_mainPlayer) return;
        bool show = !isLocalPlayer && Vector3.Distance(transform.position, _mainPlayer.transform.position) < 20.5f;
        if (_nameTagObject.activeSelf != show) _nameTagObject.SetActive(show);
    }

    /// <summary>Moves the player to a spawn point of another map.</summary>
    public void Cmd_SceneTransport(string _scenePath, string _spawnPointTag, ZoneDifficulty _difficulty)
    {
        // In this stub the command runs its body directly on whoever calls it and sends nothing
        // over the network. A Mirror command called on a client runs on the server instead.
        MapInstance map = MapInstance.Locate(_scenePath);
        Network_playerMapInstance = map;
        Network_playerZoneType = map ? map._zoneType : ZoneType.Field;
        transform.position = Vector3.zero;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Player_OnDeath()
    {
        _isDead = true;
        _chatBehaviour.Init_GameLogicMessage(_nickname + " has fallen.");
    }
}

public class PlayerMove : NetworkBehaviour
{
    public Player _player;
    public CharacterController _playerController;
    public MovementLockType _movementLockType;
    public bool _isJumpInput;
    public float _movSpeed = 22f;
    public float _jumpForce = 14f, _standardJumpForce = 14f;
    public float gravityScale = 1f, defaultGravScale = 1f;
    public float _airTime;
    public Vector3 _velocity;
    private float _lockTimer;

    public float Network_movSpeed { get => _movSpeed; set => _movSpeed = value; }

    private void Awake()
    {
        _player = GetComponent<Player>();
        _playerController = GetComponent<CharacterController>();
    }

    private void Update()
    {
        if (_lockTimer > 0f && (_lockTimer -= Time.deltaTime) <= 0f && _movementLockType == MovementLockType.ForTime)
            _movementLockType = MovementLockType.None;
        if (!isLocalPlayer) return;
        _isJumpInput = false;
        if (InputControlManager.current && Input.GetKeyDown(InputControlManager.current._jump) && !_player._inChat) JumpPress();
        Handle_Gravity();
    }

    /// <summary>A jump press; it jumps when on the ground and free to move.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void JumpPress()
    {
        _isJumpInput = true;
        if (_movementLockType == MovementLockType.None && _playerController && _playerController.isGrounded)
            _velocity.y = _jumpForce;
    }

    /// <summary>Pulls the player down and moves it by its velocity.</summary>
    public void Handle_Gravity()
    {
        bool grounded = _playerController && _playerController.isGrounded;
        if (grounded && _velocity.y <= 0f) { _velocity.y = 0f; _airTime = 0f; }
        else { _airTime += Time.deltaTime; _velocity.y -= 40f * gravityScale * Time.deltaTime; }
        if (_playerController) _playerController.Move(_velocity * Time.deltaTime);
        else transform.position += _velocity * Time.deltaTime;
    }

    public void UserCode_Target_SetRotation__Quaternion(Quaternion _rot) => transform.rotation = _rot;

    public void UserCode_Target_LockMovement__MovementLockType__Single(MovementLockType _lockType, float _time)
    {
        _movementLockType = _lockType;
        _lockTimer = _time;
    }

    public void UserCode_Target_InitJump__Single__Single__Single__Vector3__Single(float _force, float _forwardForce, float _upForce, Vector3 _direction, float _time)
        => _velocity = _direction.normalized * _force + Vector3.up * _upForce;
}

public class PlayerSound : NetworkBehaviour
{
    public float _voicePitch = 1f;
    public AudioSource _aSrcCombat, _aSrcGeneral;
    public AudioClip _portalInteract, _sheatheWeapon;
}

public class PlayerCombat : NetworkBehaviour
{
    public Player _player;
    public PlayerVisual _pVisual;
    public PlayerSound _pSound;
    public ScriptableWeapon _equippedWeapon;
    public WeaponSheatheCondition _currentSheathCondition;
    public bool _inCombat;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
    }

    public WeaponSheatheCondition Network_currentSheathCondition
    {
        get => _currentSheathCondition;
        set
        {
            if (value == _currentSheathCondition) return;
            WeaponSheatheCondition old = _currentSheathCondition;
            _currentSheathCondition = value;
            if (_pVisual._playerRaceModel) _pVisual._playerRaceModel._equipDisplay._displayBuffer++;
            OnWeaponSheatheChange(old, value);
        }
    }

    /// <summary>Hook of the sheathe state: the draw sound, or the stow sound.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnWeaponSheatheChange(WeaponSheatheCondition _oldValue, WeaponSheatheCondition _newValue)
    {
        if (_newValue == WeaponSheatheCondition.Unsheathed && _pVisual._raceModelAnimManager) _pVisual._raceModelAnimManager.PlayWeaponTakeOutSound();
        else if (_newValue == WeaponSheatheCondition.Sheathed) _pSound._aSrcGeneral.PlayOneShot(_pSound._sheatheWeapon);
    }

    public bool Check_CanCommandSwap() => _equippedWeapon && !_player._pCasting._isCasting;

    /// <summary>Swaps the weapon for the alternate one.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UserCode_Cmd_QuickSwapWeapon()
    {
        PlayerEquipment equip = _player._pEquipment;
        if (!Check_CanCommandSwap() || !equip._altWeapon) return;
        (equip._weapon, equip._altWeapon) = (equip._altWeapon, equip._weapon);
        _equippedWeapon = equip._weapon;
        equip._setToDisplay = true;
    }

    public void Server_InterruptCombat(bool _resetSheathe) { _inCombat = false; }
}

public class PlayerCasting : NetworkBehaviour
{
    public bool _isCasting;
    public ScriptableSkill _currentCastSkill;

    public void Server_InterruptCast()
    {
        _isCasting = false;
        _currentCastSkill = null;
    }
}

public class PlayerStats : NetworkBehaviour
{
    public StatStruct _statStruct = new() { _maxHealth = 100, _maxMana = 50, _maxStamina = 100 };
}

public class PlayerPvp : NetworkBehaviour
{
    public VersusFlag _currentVersusFlag;
}

public class PlayerInteract : NetworkBehaviour
{
    public float _currentCommandBuffer;

    private void Update()
    {
        if (_currentCommandBuffer > 0f) _currentCommandBuffer = Mathf.Max(0f, _currentCommandBuffer - Time.deltaTime);
    }
}

/// <summary>Health and running conditions of a player or creature.</summary>
public class StatusEntity : NetworkBehaviour
{
    public Player _isPlayer;
    public int _currentHealth = 100;
    public readonly List<(ScriptableStatusCondition condition, float timeLeft)> _conditions = new();
    private float _tickTimer;

    public int Network_currentHealth { get => _currentHealth; set => _currentHealth = value; }

    private void Awake()
    {
        _isPlayer = GetComponent<Player>();
        if (_isPlayer) _currentHealth = GetComponent<PlayerStats>()._statStruct._maxHealth;
    }

    private void Update()
    {
        if ((_tickTimer += Time.deltaTime) >= 1f)
        {
            _tickTimer = 0f;
            for (int i = _conditions.Count - 1; i >= 0; i--)
            {
                (ScriptableStatusCondition c, float left) = _conditions[i];
                Add_Health(c._healthChangePerTick);
                if (left - 1f <= 0f) _conditions.RemoveAt(i);
                else _conditions[i] = (c, left - 1f);
            }
        }
        if (_isPlayer) Handle_PlayerStatus();
    }

    /// <summary>A player at no health dies, except in a safe zone, which keeps it at 1.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Handle_PlayerStatus()
    {
        if (_currentHealth > 0 || _isPlayer._isDead) return;
        if (_isPlayer._playerZoneType == ZoneType.Safe) Network_currentHealth = 1;
        else _isPlayer.Player_OnDeath();
    }

    public void Add_Health(int _value)
    {
        int max = _isPlayer ? _isPlayer._pStats._statStruct._maxHealth : 100;
        Network_currentHealth = Mathf.Min(max, _currentHealth + _value);
    }

    public void Subtract_Health(int _value) => Network_currentHealth = _currentHealth - _value;

    public void Cmd_TakeDamage(ClientSide_DamageStruct _damageStruct) => Subtract_Health(_damageStruct._setDamage);

    public void Add_Condition(ScriptableStatusCondition _condition, float _duration) => _conditions.Add((_condition, _duration));

    /// <summary>Announces a player kill.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_PvpFragMessage(Player _playerEntity)
    {
        foreach (ChatBehaviour chat in FindObjectsByType<ChatBehaviour>(FindObjectsSortMode.None))
            chat.Init_GameLogicMessage($"{_playerEntity._nickname} defeated {(_isPlayer ? _isPlayer._nickname : name)}!");
    }
}

/// <summary>A weapon's or projectile's hit area.</summary>
public class CombatCollider : MonoBehaviour
{
    public PlayerCombat _isParentPlayer;
    public ScriptableWeapon _scriptWeapon;

    /// <summary>Deals a hit's damage to what was hit.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Server_ApplyColliderValue(StatusEntity _statusEntity, int _dmg)
    {
        if (_dmg > 0) _statusEntity.Subtract_Health(_dmg);
    }

    /// <summary>A projectile reached something.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init_ProjectileCallback(Transform _hitTransform)
    {
        if (_hitTransform && _hitTransform.TryGetComponent(out StatusEntity target))
            Server_ApplyColliderValue(target, 1);
    }
}
