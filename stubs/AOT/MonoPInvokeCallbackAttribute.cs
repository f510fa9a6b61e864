// Stands in for Unity's AOT.MonoPInvokeCallbackAttribute (marks a static method handed to native
// code as a callback under Mono AOT); .NET needs no mark, so it only holds the delegate type.
using System;

namespace AOT
{
    /// <summary>
    /// Marks a method that native code calls back, naming the delegate type it is passed as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
