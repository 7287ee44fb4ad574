/*
 * Lists bone properties as named choices, with None at zero.
 */
namespace Homebrewery.Code.Enums
{
    internal enum BoneProp
    {
        None,

        Stiffness,

        Elasticity,

        Damping,

        Inert,
    }
}
