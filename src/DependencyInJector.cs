/*
 * Keeps one process-wide instance per type in a static dictionary. Register stores only the first
 * instance given for a type, and Resolve returns that instance or throws when none was registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DependencyInJector
{
    static Dictionary<Type, object> _services = new Dictionary<Type, object>();
    public static void Register<T>(T service)
    {
        var type = typeof(T);
        if (!_services.ContainsKey(type))
        {
            _services[type] = service;
        }
    }

    public static T Resolve<T>()
    {
        var type = typeof(T);
        if (_services.ContainsKey(type))
        {
            return (T)_services[type];
        }
        throw new Exception(string.Format("{0} is not Registerd", type));

    }

}
