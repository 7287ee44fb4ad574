/*
 * Names sound slots as integers from zero to eight, in the order written.
 */
namespace Homebrewery.Code.Enums
{
    internal enum SFXTarg
    {
        _hitSound,
        _drawSound,
        _stowSound,
        _swingSound,
        _idleSound,

        _startChargeSound,
        _chargingSound,
        _chargeAttackSound,

        usesound, // Consumable
    }
}
