/*
 * Lists jiggle targets, with None fixed at zero as the default.
 */
namespace Homebrewery.Code.Enums
{
    internal enum Jiggle
    {
        None = 0,
        Ass,
        Belly,
        Boob,
        Ear,
        Tail,
    }
}
