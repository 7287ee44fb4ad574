/*
 * Declares a once-per-module attribute whose constructor copies its integer argument into the
 * read-only Version.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int c) => Version = c;
    }
}
