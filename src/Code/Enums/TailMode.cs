namespace Homebrewery.Code.Enums
{
    /// <summary>
    /// Cape is the default value (0).
    /// </summary>
    internal enum TailMode
    {
        Cape,
        /// Up tucked
        Up,
        /// Down tucked
        Down,
    }
}
