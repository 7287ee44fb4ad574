using System;

namespace Homebrewery.Code.Enums
{
    /// Stores flipped states of the player model.
    [Flags]
    internal enum FlipStates
    {
        /// Nothing is flipped.
        None = 0,
        /// <summary>
        /// Each part takes its own bit, so any combination of parts can be stored in one value.
        /// </summary>
        Ears = 1 << 0,
        Eyes = 1 << 1,
        Hair = 1 << 2,
        Mouth = 1 << 3,
        Misc = 1 << 4,
        Tail = 1 << 5,
    }
}
