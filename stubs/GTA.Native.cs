// A plain stand-in for the game host's script API, namespace GTA.Native: native calls are recorded,
// not run, and Call<T> answers what the host has set.
using System.Collections.Generic;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        SET_STATE_OF_CLOSEST_DOOR_OF_TYPE
    }

    public static class Function
    {
        /// <summary>Every call made, in order, with its arguments.</summary>
        public static List<(Hash hash, object[] args)> Calls { get; } = new List<(Hash, object[])>();

        /// <summary>What Call&lt;T&gt; returns for a hash, as the host sets it.</summary>
        public static Dictionary<Hash, object> Returns { get; } = new Dictionary<Hash, object>();

        public static void Call(Hash hash, params object[] args)
        {
            Calls.Add((hash, args));
        }

        public static T Call<T>(Hash hash, params object[] args)
        {
            Calls.Add((hash, args));
            return Returns.TryGetValue(hash, out object value) ? (T)value : default(T);
        }
    }
}
