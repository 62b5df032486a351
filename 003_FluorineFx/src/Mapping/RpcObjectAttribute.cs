/*
 * Attaches a name to a class; AttributedTypeMapper maps type full names to and from it.
 */
using System;

namespace FluorineFx.Mapping
{
    public class RpcObjectAttribute : Attribute
    {
        public RpcObjectAttribute(string namespaceName)
        {
            NamespaceName = namespaceName;
        }

        public string NamespaceName { get; private set; }
    }
}
