/*
 * Holds one condition's settings: its CondType, optional use, tick and end callbacks that each
 * take the CondEffectManager and a float, plus duration, power, interval, tick and behaviour
 * flags. Duration and power default to 1.
 */
using System;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Objects;

// Conditions, Use/Tick/End Methods, Duration, Power
internal sealed class ConditionEffect
{
    internal CondType _iD;
    internal Action<CondEffectManager, float> _onUse;
    internal Action<CondEffectManager, float> _onTick;
    internal Action<CondEffectManager, float> _onEnd;
    internal float _duration = 1f;
    internal float _power = 1f;
    internal float _interval;
    internal float _tick;
    internal bool _clientOnly;
    internal bool _safeZoneOnly;
    internal bool _itNeverEnds;
    internal bool _durationToPower;
}
