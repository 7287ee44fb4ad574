/*
 * Adds the integer _nudge field to HB's shared static state.
 */
namespace Homebrewery;

public partial class HB
{
	internal static int _nudge;
}
