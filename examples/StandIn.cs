using System;
using System.Collections.Generic;
using System.Reflection;

namespace Examples
{
    /// <summary>
    /// Stand-in for an object of Visual Studio's automation model: each member that the wizard
    /// calls is answered by a function, found by the member's name ("get_Object", "AddFromFile").
    /// </summary>
    public class StandIn : DispatchProxy
    {
        private Dictionary<string, Func<object[], object>> _members;

        public static T Create<T>(Dictionary<string, Func<object[], object>> members)
        {
            T proxy = DispatchProxy.Create<T, StandIn>();
            ((StandIn)(object)proxy)._members = members;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Func<object[], object> member;
            if (!_members.TryGetValue(method.Name, out member))
                throw new NotImplementedException("The stand-in has no " + method.DeclaringType.Name + "." + method.Name);
            return member(args);
        }
    }
}
