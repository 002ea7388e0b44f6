/*
 * Stores values under a pair of keys as a dictionary of dictionaries, mapping the first key to an
 * inner map from the second key to the value. Add creates an inner map the first time a first key
 * is used. Each removal path drops an inner map as soon as it becomes empty, so a first key is
 * present only while it still has at least one entry. Count, GetAloneEntry and ContainsFirstKey
 * all depend on that rule. Preconditions are checked with Debug.Assert, which runs only in debug
 * builds.
 */
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace Tools.Collection
{
    /// <summary>
    /// J'ai besoin de pouvoir stocker des n-uplet en respectant une certaine convention :
    /// toutes les occurences d'une désignation du 1er type doivent :
    /// - correspondre aux mêmes désignations du 2eme type
    /// </summary>
    public class DoubleDictionnary<Key1, Key2, Value>
    {
        /// <summary>
        /// Outer map from each first key to its inner map; none of this class's methods leaves an
        /// inner map empty in it.
        /// </summary>
        private readonly Dictionary<Key1, Dictionary<Key2, Value>> innerDico;

        public DoubleDictionnary()
        {
            innerDico = new Dictionary<Key1, Dictionary<Key2, Value>>();
        }

        public void Add(Key1 key1, Key2 key2, Value value)
        {
            Dictionary<Key2, Value> key2Entries = null;
            if (innerDico.ContainsKey(key1))
            {
                key2Entries = innerDico[key1];
            }
            else
            {
                key2Entries = new Dictionary<Key2, Value>();
                innerDico[key1] = key2Entries;
            }
            // Dictionary.Add throws ArgumentException when this key1/key2 pair already exists; the
            // indexer setter is the way to overwrite.
            key2Entries.Add(key2, value);
        }

        public void Remove(Key1 key1, Key2 key2)
        {
            // In release builds the assert is skipped, and a missing key1 makes the lookup below
            // throw KeyNotFoundException.
            Debug.Assert(innerDico.ContainsKey(key1));
            Dictionary<Key2, Value> key2Entries = innerDico[key1];
            Debug.Assert(key2Entries.ContainsKey(key2));
            // In release builds a missing key2 is silently ignored, since Dictionary.Remove just
            // returns false.
            key2Entries.Remove(key2);
            // Example: removing (a, x) when it was a's only entry drops a, so ContainsFirstKey(a)
            // then returns false.
            if (key2Entries.Count == 0)
            {
                innerDico.Remove(key1);
            }
        }

        /// <summary>
        /// Remove from both key1 and key2
        /// </summary>
        /// <param name="key"></param>
        public void RemoveAllFromFirstKey(Key1 key)
        {
            Debug.Assert(innerDico.ContainsKey(key));
            Dictionary<Key2, Value> key2Entries = innerDico[key];
            key2Entries.Clear();
            innerDico.Remove(key);
        }

        /// <summary>
        /// Remove from both key1 and key2
        /// </summary>
        /// <param name="key"></param>
        public void RemoveAllFromSecundKey(Key2 key)
        {
            // Emptied first keys are collected and removed after the loop, because removing from
            // innerDico while enumerating it throws InvalidOperationException. Removing from an
            // inner map inside the loop is allowed, because only innerDico is being enumerated.
            List<Key1> key1List = new List<Key1>();
            // Example: with (a,x), (a,y) and (b,x), removing x leaves a→{y} and drops b entirely.
            foreach (KeyValuePair<Key1, Dictionary<Key2, Value>> key1AssociatedDico in innerDico)
            {
                Dictionary<Key2, Value> key2Entries = key1AssociatedDico.Value;
                if (key2Entries.ContainsKey(key))
                {
                    key2Entries.Remove(key);
                    if (key2Entries.Count == 0)
                    {
                        key1List.Add(key1AssociatedDico.Key);
                    }
                }
            }
            foreach (Key1 key1 in key1List)
            {
                innerDico.Remove(key1);
            }
        }

        public Value this[Key1 key1, Key2 key2]
        {
            get
            {
                Debug.Assert(innerDico.ContainsKey(key1));
                Dictionary<Key2, Value> key2Entries = innerDico[key1];
                Debug.Assert(key2Entries.ContainsKey(key2));
                return key2Entries[key2];
            }
            set
            {
                // Overwrite is remove-then-add. If (a, x) was a's only entry, Remove drops a's
                // inner map and Add creates a fresh one.
                if (ContainsKeys(key1, key2))
                {
                    Remove(key1, key2);
                }
                Add(key1, key2, value);
            }
        }

        public IEnumerable<Value> Values
        {
            get
            {
                // Builds a new list each call, so later changes to the dictionary do not affect
                // it. The order follows the outer enumeration, then each inner one.
                List<Value> allValues = new List<Value>();
                foreach (Dictionary<Key2, Value> key2EntriesDico in innerDico.Values)
                {
                    allValues.AddRange(key2EntriesDico.Values);
                }
                return allValues;
            }
        }

        public bool ContainsKeys(Key1 key1, Key2 key2)
        {
            bool found = false;
            if (innerDico.ContainsKey(key1))
            {
                Dictionary<Key2, Value> key2Entries = innerDico[key1];
                if (key2Entries.ContainsKey(key2))
                {
                    found = true;
                }
            }
            return found;
        }

        public bool ContainsFirstKey(Key1 key)
        {
            return innerDico.ContainsKey(key);
        }

        public int Count(Key1 key)
        {
            Debug.Assert(innerDico.ContainsKey(key));
            return innerDico[key].Count;
        }

        /// <summary>
        /// Return the result only if one entry match with the first key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Value GetAloneEntry(Key1 key)
        {
            Debug.Assert(innerDico.ContainsKey(key));
            Dictionary<Key2, Value> key2Entries = innerDico[key];
            // In release builds with several entries, the first enumerated value is returned. An
            // empty inner map cannot reach this point because emptied first keys are always
            // removed.
            Debug.Assert(key2Entries.Count == 1);
            Dictionary<Key2, Value>.ValueCollection values = key2Entries.Values;
            Dictionary<Key2, Value>.ValueCollection.Enumerator enumeratorOnCollection = values.GetEnumerator();
            // MoveNext positions the enumerator on the first value; Current is meaningful only
            // after that call.
            enumeratorOnCollection.MoveNext();
            return enumeratorOnCollection.Current;
        }

        public void Clear()
        {
            foreach (Dictionary<Key2, Value> key2Dico in innerDico.Values)
            {
                key2Dico.Clear();
            }
            innerDico.Clear();
        }
    }
}
