// Stands in for Android.Runtime of Mono.Android: the attributes and the resource id hook of the generated Resource class.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Ids are the constants compiled into the head; there is no library resource to renumber.</summary>
        public static void UpdateIdValues() { }
    }
}
