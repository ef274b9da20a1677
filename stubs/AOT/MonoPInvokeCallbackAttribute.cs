// Stand-in for AOT.MonoPInvokeCallbackAttribute: marks a static method that native code calls back; .NET needs no marking, so the attribute only marks.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
