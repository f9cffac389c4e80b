/*
 * A typed key-value store: each value type gets its own pair of parallel lists, and every Save or
 * Load overload goes to the pair for its type. Save adds a key or overwrites the value already
 * stored under it, and Load copies a stored value into the caller's variable. The same key string
 * can hold separate values of different types. Reset empties every type at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Key-value store for saved game values, one list pair per value type. StoreDataManager writes
    /// the lists to disk and reads them back.
    /// </summary>
    public class SaveData : ScriptableObject
    {
        /// <summary>
        /// The value for keys[i] is values[i], so the two lists must always grow, change and shrink
        /// together.
        /// </summary>
        [Serializable]
        public class KeyValuePairLists<T>
        {
            public List<string> keys = new List<string>();
            public List<T> values = new List<T>();

            /// <summary>
            /// Replaces the value under an existing key, or adds the pair.
            /// </summary>
            public void TrySetValue(string key, T value)
            {
                // IndexOf returns the first match, and since a key is only added when absent, each
                // key is stored at most once.
                int index = keys.IndexOf(key);
                if (index >= 0)
                {
                    // With keys ["a","b"], saving "b" overwrites values[1]; saving "c" instead
                    // appends at index 2 in both lists.
                    values[index] = value;
                }
                else
                {
                    keys.Add(key);
                    values.Add(value);
                }
            }

            /// <summary>
            /// The ref parameter is assigned only on a hit, so a caller can preset a default that
            /// survives a miss.
            /// </summary>
            public bool TryGetValue(string key, ref T value)
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    return false;
                }
                value = values[index];
                return true;
            }

            /// <summary>
            /// Both lists are emptied together, keeping their indexes aligned.
            /// </summary>
            public void Clear()
            {
                keys.Clear();
                values.Clear();
            }
        }

        /// <summary>
        /// The lists are separate per type, so Load("x", ref someInt) finds nothing when "x" was
        /// saved only as a bool.
        /// </summary>
        public KeyValuePairLists<bool> boolKeyValuePairLists = new KeyValuePairLists<bool>();
        public KeyValuePairLists<int> intKeyValuePairLists = new KeyValuePairLists<int>();
        public KeyValuePairLists<string> stringKeyValuePairLists = new KeyValuePairLists<string>();
        public KeyValuePairLists<float> floatKeyValuePairLists = new KeyValuePairLists<float>();
        public KeyValuePairLists<DateTime> dateKeyValuePairLists = new KeyValuePairLists<DateTime>();
        public KeyValuePairLists<Vector3> vector3KeyValuePairLists = new KeyValuePairLists<Vector3>();
        public KeyValuePairLists<Quaternion> quaternionKeyValuePairLists = new KeyValuePairLists<Quaternion>();

        /// <summary>
        /// The overload is picked from the argument's static type: Save("x", 3) stores an int and
        /// Save("x", 3f) a float, under separate entries.
        /// </summary>
        public void Save(string key, bool value) { boolKeyValuePairLists.TrySetValue(key, value); }
        public void Save(string key, int value) { intKeyValuePairLists.TrySetValue(key, value); }
        public void Save(string key, string value) { stringKeyValuePairLists.TrySetValue(key, value); }
        public void Save(string key, float value) { floatKeyValuePairLists.TrySetValue(key, value); }
        public void Save(string key, DateTime value) { dateKeyValuePairLists.TrySetValue(key, value); }
        public void Save(string key, Vector3 value) { vector3KeyValuePairLists.TrySetValue(key, value); }
        public void Save(string key, Quaternion value) { quaternionKeyValuePairLists.TrySetValue(key, value); }

        /// <summary>
        /// Each Load returns whether the key was there; a missing key leaves the value as it is.
        /// </summary>
        public bool Load(string key, ref bool value) { return boolKeyValuePairLists.TryGetValue(key, ref value); }
        public bool Load(string key, ref int value) { return intKeyValuePairLists.TryGetValue(key, ref value); }
        public bool Load(string key, ref string value) { return stringKeyValuePairLists.TryGetValue(key, ref value); }
        public bool Load(string key, ref float value) { return floatKeyValuePairLists.TryGetValue(key, ref value); }
        public bool Load(string key, ref DateTime value) { return dateKeyValuePairLists.TryGetValue(key, ref value); }
        public bool Load(string key, ref Vector3 value) { return vector3KeyValuePairLists.TryGetValue(key, ref value); }
        public bool Load(string key, ref Quaternion value) { return quaternionKeyValuePairLists.TryGetValue(key, ref value); }

        /// <summary>
        /// Every type's lists are emptied.
        /// </summary>
        public void Reset()
        {
            boolKeyValuePairLists.Clear();
            intKeyValuePairLists.Clear();
            stringKeyValuePairLists.Clear();
            floatKeyValuePairLists.Clear();
            dateKeyValuePairLists.Clear();
            vector3KeyValuePairLists.Clear();
            quaternionKeyValuePairLists.Clear();
        }
    }
}
