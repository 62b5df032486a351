/*
 * Translates type names in both directions between .NET full names and the names given by
 * RpcObjectAttribute, using two separate static dictionaries. Registering a response type maps the
 * attribute name to the .NET name, and registering a request type maps the .NET name to the
 * attribute name. Both lookup methods return the input unchanged when no entry matches, so
 * unregistered names pass through. The static constructor seeds one response entry for the
 * ArrayCollection name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FluorineFx.Mapping
{
    public static class AttributedTypeMapper
    {
        private static Dictionary<string, string> _responseMap;
        private static Dictionary<string, string> _requestMap;
        
        static AttributedTypeMapper()
        {
            _responseMap = new Dictionary<string, string>();
            _requestMap = new Dictionary<string, string>();

            _responseMap["flex.messaging.io.ArrayCollection"] = typeof(FluorineFx.AMF3.ArrayCollection).FullName;

        }

        internal static string MapResponseType(string typeName)
        {
            string mapped;
            if (_responseMap.TryGetValue(typeName, out mapped))
                return mapped;
            else
                return typeName;
        }

        public static void RegisterRequestType(Type t)
        {
            // Types without the attribute are skipped; with the default attribute usage at most
            // one instance exists, so SingleOrDefault yields it or null.
            RpcObjectAttribute a = t.GetCustomAttributes(typeof(RpcObjectAttribute), false).Cast<RpcObjectAttribute>().SingleOrDefault();
            if (a != null)
            {
                _requestMap[t.FullName] = a.NamespaceName;
            }
        }

        public static void RegisterRequestType<T>()
        {
            RegisterRequestType(typeof(T));
        }

        public static void RegisterResponseType<T>()
        {
            RegisterResponseType(typeof(T));
        }

        public static void RegisterResponseType(Type t)
        {
            RpcObjectAttribute a = t.GetCustomAttributes(typeof(RpcObjectAttribute), false).Cast<RpcObjectAttribute>().SingleOrDefault();
            if (a != null)
            {
                // The indexer overwrites, so two types sharing one attribute name leave the later
                // registration.
                _responseMap[a.NamespaceName] = t.FullName;
            }
        }

        internal static string MapRequestType(string typeName)
        {
            string mapped;
            if (_requestMap.TryGetValue(typeName, out mapped))
                return mapped;
            else
                return typeName;
        }
    }
}
