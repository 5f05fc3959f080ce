/*
 * Declares an internal, sealed marker attribute with no members that can be placed on modules,
 * types, constructors, methods, properties, fields, events, interfaces and delegates.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(
     AttributeTargets.Module |
     AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : Attribute
    { }
}
