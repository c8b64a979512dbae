/*
 * Keeps a registry from interface type to implementation type and builds implementations through
 * their parameterless constructor. Map must register an interface before GetObject asks for it, or
 * GetObject throws InvalidOperationException. One lock guards both dictionaries, so mapping and
 * lookups may come from several threads. A shared instance is created on first request and then
 * cached per interface.
 */
using System;
using System.Collections.Generic;

namespace PeltaLin.Infrastructure
{
    /// <summary>Maps an interface to its implementation and hands out instances of it.</summary>
    public static class ObjectsContainer
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<Type, Type> maps = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> shared = new Dictionary<Type, object>();

        public static void Map<TInterface, TImplementation>() where TImplementation : TInterface, new()
        {
            lock (sync)
            {
                maps[typeof(TInterface)] = typeof(TImplementation);
                // Remapping drops the cached shared instance, so the next shared request builds
                // the new implementation.
                shared.Remove(typeof(TInterface));
            }
        }

        /// <summary>A new instance when <paramref name="newInstance"/> is true, else the one shared instance.</summary>
        public static T GetObject<T>(bool newInstance)
        {
            lock (sync)
            {
                Type implementation;
                if (!maps.TryGetValue(typeof(T), out implementation))
                    throw new InvalidOperationException("No mapping for " + typeof(T).FullName);
                if (newInstance) return (T)Activator.CreateInstance(implementation);
                object instance;
                if (!shared.TryGetValue(typeof(T), out instance))
                {
                    // Creation happens inside the lock, so two threads asking at once receive the
                    // same shared instance.
                    instance = Activator.CreateInstance(implementation);
                    shared[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }
    }
}
