// Stand-in for the maker's object library (daldaTia.iwObjects): hands out UI plug-in forms registered for a form contract.
using System;
using System.Collections.Generic;

namespace daldaTia.iwObjects
{
    public class WUIPluginLoader
    {
        private static readonly Dictionary<Type, Func<object>> s_factories = new Dictionary<Type, Func<object>>();

        public static void Register<T>(Func<T> factory) where T : class
        {
            lock (s_factories)
            {
                if (factory == null)
                    s_factories.Remove(typeof(T));
                else
                    s_factories[typeof(T)] = () => factory();
            }
        }

        public static T Load<T>() where T : class
        {
            Func<object> factory;
            lock (s_factories)
            {
                if (!s_factories.TryGetValue(typeof(T), out factory))
                    return null;
            }
            return factory() as T;
        }
    }
}
