using System;
using System.Linq;
using System.Reflection;
using FluorineFx;

namespace Examples
{
    /// <summary>
    /// Does the remoting gateway's part: finds the [RemotingService] classes of an assembly,
    /// creates the one that is named and calls the named method.
    /// </summary>
    public static class RemotingHost
    {
        public static object Invoke(string assemblyName, string serviceName, string methodName)
        {
            Type service = Assembly.Load(assemblyName).GetTypes()
                .Where(t => t.IsDefined(typeof(RemotingServiceAttribute), false))
                .SingleOrDefault(t => t.FullName == serviceName);
            if (service == null)
                throw new ArgumentException("No remoting service named " + serviceName);
            MethodInfo method = service.GetMethod(methodName, Type.EmptyTypes);
            if (method == null)
                throw new MissingMethodException(serviceName, methodName);
            return method.Invoke(Activator.CreateInstance(service), null);
        }
    }
}
