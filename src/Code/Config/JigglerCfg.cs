/*
 * Binds per-body-part jiggle physics settings to a BepInEx config file and serves them to other
 * code by body part and property. When Unity calls Awake, it registers the global on/off toggle,
 * then walks the body-part table and fills each slot with a bound float entry. Until that happens
 * every slot is null, so TryGetEntry reports false for lookups made before Awake.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BepInEx.Configuration;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Config;

internal sealed class JigglerCfg : MonoBehaviour
{

    #region Fields
    // ----------------------------------- FIELDS ----------------------------------- //

    internal static JigglerCfg _current = null;
    /// <summary>
    /// Global switch, default false, that the rest of the mod can read before it applies the custom
    /// values. It stays null until Awake binds it.
    /// </summary>
    internal static ConfigEntry<bool> _jiggleOn = null;

    /// <summary>
    /// Two-level lookup from body part to property to config entry. Only the five body parts listed
    /// here get config entries, because Awake iterates these keys. The null placeholders fix the
    /// key set up front, so MakeCfg replaces values and never adds keys.
    /// </summary>
    private static readonly Dictionary<Jiggle, Dictionary<BoneProp, ConfigEntry<float>>> _cfgs = new()
    {
        [Jiggle.Ass] = new Dictionary<BoneProp, ConfigEntry<float>>()
        {
            {BoneProp.Stiffness,  null },
            {BoneProp.Elasticity, null },
            {BoneProp.Damping,    null },
            {BoneProp.Inert,      null },
        },
        [Jiggle.Belly] = new Dictionary<BoneProp, ConfigEntry<float>>()
        {
            {BoneProp.Stiffness,  null },
            {BoneProp.Elasticity, null },
            {BoneProp.Damping,    null },
            {BoneProp.Inert,      null },
        },
        [Jiggle.Boob] = new Dictionary<BoneProp, ConfigEntry<float>>()
        {
            {BoneProp.Stiffness,  null },
            {BoneProp.Elasticity, null },
            {BoneProp.Damping,    null },
            {BoneProp.Inert,      null },
        },
        [Jiggle.Ear] = new Dictionary<BoneProp, ConfigEntry<float>>()
        {
            {BoneProp.Stiffness,  null },
            {BoneProp.Elasticity, null },
            {BoneProp.Damping,    null },
            {BoneProp.Inert,      null },
        },
        [Jiggle.Tail] = new Dictionary<BoneProp, ConfigEntry<float>>()
        {
            {BoneProp.Stiffness,  null },
            {BoneProp.Elasticity, null },
            {BoneProp.Damping,    null },
            {BoneProp.Inert,      null },
        },
    };

    /// <summary>
    /// Shared 0 to 1 range attached to every float entry, so the config manager limits each
    /// property to a normalised value.
    /// </summary>
    private static readonly AcceptableValueRange<float> _norm = new(0f, 1f);

    // ------------------------------------------------------------------------------ //
    #endregion

    #region Methods
    // ---------------------------------- METHODS ----------------------------------- //
    private static void MakeCfg(Jiggle type)
    {
        // Each body part gets its own config section named after the enum value, such as "Tail",
        // with the same four keys in each. For example, Tail/Stiffness defaults to 0.6.
        _cfgs[type][BoneProp.Stiffness] = ConfigManager._jiggleCfg.Bind
        (
            section: type.ToString(),
            key: "Stiffness",
            defaultValue: 0.6f,
            configDescription: new ConfigDescription
            (
                "Stiffness determines how wide of an angle the bone can deviate relative to the parent bone.",
                _norm
            )
        );

        _cfgs[type][BoneProp.Elasticity] = ConfigManager._jiggleCfg.Bind
        (
            section: type.ToString(),
            key: "Elasticity",
            defaultValue: 0.03f,
            configDescription: new ConfigDescription
            (
                "Elasticity determines how fast the bone snaps back towards the original position.",
                _norm
            )
        );

        _cfgs[type][BoneProp.Damping] = ConfigManager._jiggleCfg.Bind
        (
            section: type.ToString(),
            key: "Damping",
            defaultValue: 0.01f,
            configDescription: new ConfigDescription
            (
                "Damping determines how much velocity is lost when reaching the original position, a very low value will mean jiggling will last a long time.",
                _norm
            )
        );

        _cfgs[type][BoneProp.Inert] = ConfigManager._jiggleCfg.Bind
        (
            section: type.ToString(),
            key: "Inert",
            defaultValue: 0.5f,
            configDescription: new ConfigDescription
            (
                "Inert determines how resistant the bone is to moving away from the original position, the inertia.",
                _norm
            )
        );
    }

    private void Awake()
    {
        // Stores the live instance in a static field so other code can reach the component.
        _current = this;

        _jiggleOn = ConfigManager._jiggleCfg.Bind<bool>
        (
            section: "Activate the Jiggle",
            key: "CustomJiggleOn",
            defaultValue: false,
            description: "Set to true to enable the custom Jiggle settings. The defaults Homebrewery comes with are very silly!"
        );

        // Iterating the outer keys is allowed here because MakeCfg only assigns into the inner
        // dictionaries. The outer collection is never modified during the loop.
        foreach(Jiggle key in _cfgs.Keys)
        {
            MakeCfg(key);
        }
    }

    // ------------------------------------------------------------------------------ //
    #endregion

    #region Statics
    // -------------------------------- STATIC METHODS -------------------------------- //
    internal static bool TryGetEntry
    (
        Jiggle type, BoneProp prop, [NotNullWhen(true)] out ConfigEntry<float> entry
    )
    {
        // Indexing throws KeyNotFoundException for a body part or property missing from the table.
        // An entry that exists but was never bound returns null and makes the method return false.
        entry = _cfgs[type][prop];
        return entry != null;
    }
    // -------------------------------------------------------------------------------- //
    #endregion
}
