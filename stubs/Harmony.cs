// Not a stand-in: adds to the real Lib.Harmony package the one call of the HarmonyX fork that
// Plugin.Load makes, handing the work on to Lib.Harmony.
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyXCalls
    {
        extension(Harmony)
        {
            /// <summary>Makes a Harmony instance and applies every patch class of the assembly.</summary>
            public static Harmony CreateAndPatchAll(Assembly assembly)
            {
                var harmony = new Harmony(assembly.GetName().Name);
                harmony.PatchAll(assembly);
                return harmony;
            }
        }
    }
}
