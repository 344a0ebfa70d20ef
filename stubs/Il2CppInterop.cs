// Stand-in for Il2CppInterop, which brings managed types into the game's IL2CPP runtime. It only
// records the registered types; the Unity stand-in refuses to add a MonoBehaviour that is not here.
using System;
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector
    {
        internal static readonly HashSet<Type> Registered = new();

        public static void RegisterTypeInIl2Cpp<T>() where T : class => Registered.Add(typeof(T));
    }
}
