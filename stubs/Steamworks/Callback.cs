// Plain stand-in for Steamworks.NET: Callback<T> registrations. Answers that SteamUserStats queues are handed
// to every registered callback of their type when the frame loop runs the queue (SteamManager.Update).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new();

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        /// <summary>Hands the answer to every callback of this type whose owner still exists.</summary>
        internal static void Dispatch(T param)
        {
            registered.RemoveAll(c => c.func.Target is UnityEngine.Object owner && !owner);
            foreach (var callback in registered.ToArray())
                callback.func(param);
        }
    }

    /// <summary>Answers waiting for the next run of the frame loop.</summary>
    internal static class CallbackQueue
    {
        static readonly Queue<Action> pending = new();

        public static void Post<T>(T param) => pending.Enqueue(() => Callback<T>.Dispatch(param));

        public static void Run()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
                pending.Dequeue()();
        }
    }
}
