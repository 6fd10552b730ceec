// Stand-in for Unity's inspector attributes and engine exception types.
using System;

namespace UnityEngine
{
    // Nothing here reads the inspector attributes, so they keep no values.
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
    // The scripts only catch these; the stand-in throws none of them.
    public class MissingReferenceException : Exception { }
    public class MissingComponentException : Exception { }
    public class UnassignedReferenceException : Exception { }
}
