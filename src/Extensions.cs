using System;

public static class Extensions
{
    /// <summary>
    /// Invokes all callbacks on an action
    /// </summary>
    /// <param name="act">The Action</param>
    public static void InvokeAllList(this Action act)
    {
        // Calls each subscriber separately through DynamicInvoke, which wraps thrown exceptions. A
        // null action throws here.
        foreach (var action in act.GetInvocationList())
        {
            action.DynamicInvoke();
        }
    }

    /// <summary>
    /// Invokes all callbacks on an action
    /// </summary>
    /// <typeparam name="T">The action parameters' types</typeparam>
    /// <param name="act">The Action</param>
    public static void InvokeAllList<T>(this Action<T> act, params object[] para)
    {
        foreach (var action in act.GetInvocationList())
        {
            // The same para array goes to every subscriber and must match T.
            action.DynamicInvoke(para);
        }
    }

}
