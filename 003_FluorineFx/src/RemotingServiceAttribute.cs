using System;

namespace FluorineFx
{
    /// <summary>
    /// Marks a class that the remoting gateway may create and call by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class RemotingServiceAttribute : Attribute
    {
    }
}
