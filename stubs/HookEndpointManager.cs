// Replacement for MonoMod's HookEndpointManager: each hook is a Harmony prefix.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony(nameof(HookEndpointManager));

        private static readonly Dictionary<MethodBase, Delegate> hooks = new Dictionary<MethodBase, Delegate>();

        private static bool inHook;

        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            // Only one hook per method is kept here, so a second Add replaces the first, while
            // MonoMod chains them.
            hooks[method] = hookDelegate;
            harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager), nameof(Prefix)));
        }

        /// <summary>
        /// hookDelegate is ignored, so every hook on the method goes.
        /// </summary>
        public static void Remove(MethodBase method, Delegate hookDelegate)
        {
            hooks.Remove(method);
            harmony.Unpatch(method, HarmonyPatchType.Prefix, harmony.Id);
        }

        // The hook runs in place of the body; while it runs, its own orig call runs the body.
        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            if (inHook)
            {
                return true;
            }
            Delegate hook = hooks[__originalMethod];
            Delegate orig = Delegate.CreateDelegate(hook.Method.GetParameters()[0].ParameterType, (MethodInfo)__originalMethod);
            inHook = true;
            try
            {
                hook.DynamicInvoke(orig, __instance);
            }
            finally
            {
                inHook = false;
            }
            return false;
        }
    }
}
