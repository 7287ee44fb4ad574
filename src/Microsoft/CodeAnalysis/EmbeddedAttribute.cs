/*
 * Declares an empty marker attribute for classes, structs, enums, interfaces and delegates, not
 * inherited by subclasses.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    internal sealed class EmbeddedAttribute : Attribute { }
}
