/*
 * Wraps an existing IDictionary and exposes it through the same interface while refusing changes.
 * Reads, lookups, enumeration, Count, Keys and Values are passed straight to the wrapped
 * dictionary. The wrapped dictionary is kept by reference, not copied, so changes made through the
 * original reference show through the wrapper. Every mutating member calls Debug.Fail with a
 * formatted message instead of throwing. In debug builds that raises an assertion. In release
 * builds the call returns without touching the source, and the Remove overloads return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Tools.Collection
{
    /// <summary>
    /// A dictionary which cannot be modified.
    /// </summary>
    /// <typeparam name="DictionaryKeyType">The type of the key.</typeparam>
    /// <typeparam name="DictionaryValueType">The type of the value.</typeparam>
    public class ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType> : IDictionary<DictionaryKeyType, DictionaryValueType>
    {
        /// <summary>
        /// Member names inserted into the read-only error message; "Item" is the name of the
        /// indexer.
        /// </summary>
        protected const string _FunctionNameAdd = "Add";
        protected const string _FunctionNameClear = "Clear";
        protected const string _FunctionNameRemove = "Remove";
        protected const string _FunctionNameItem = "Item";

        /// <summary>
        /// Format arguments: {0} is the runtime type's full name, so a subclass reports its own
        /// name, and {1} is one of the member-name constants above.
        /// </summary>
        protected const string _ErrorMsgDictionaryIsReadOnly = "{0}-{1} : the dictionary is read only.";

        /// <summary>
        /// The only state of the wrapper; every read goes through this reference.
        /// </summary>
        private readonly IDictionary<DictionaryKeyType, DictionaryValueType> sourceDictionary = null;

        public ReadOnlyGenericDictionary(IDictionary<DictionaryKeyType, DictionaryValueType> sourceDictionary)
        {
            // Stores the given reference as is, without copying it.
            this.sourceDictionary = sourceDictionary;
        }

        #region IEnumerable implementation
        public IEnumerator<KeyValuePair<DictionaryKeyType, DictionaryValueType>> GetEnumerator()
        {
            // Returns the source's own enumerator, so changing the source during enumeration
            // behaves as it does for the source.
            return this.sourceDictionary.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Non-generic enumeration reuses the generic enumerator above.
            return this.GetEnumerator();
        }
        #endregion

        #region ICollection implementation
        public void Add(KeyValuePair<DictionaryKeyType, DictionaryValueType> item)
        {
            // Debug.Fail reports only in debug builds; in both cases nothing is added to the
            // source.
            Debug.Fail(String.Format(CultureInfo.InvariantCulture,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._ErrorMsgDictionaryIsReadOnly, this.GetType().FullName,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._FunctionNameAdd));
        }

        public void Clear()
        {
            Debug.Fail(String.Format(CultureInfo.InvariantCulture,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._ErrorMsgDictionaryIsReadOnly, this.GetType().FullName,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._FunctionNameClear));
        }

        public bool Contains(KeyValuePair<DictionaryKeyType, DictionaryValueType> item)
        {
            return this.sourceDictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<DictionaryKeyType, DictionaryValueType>[] array, int arrayIndex)
        {
            this.sourceDictionary.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<DictionaryKeyType, DictionaryValueType> item)
        {
            Debug.Fail(String.Format(CultureInfo.InvariantCulture,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._ErrorMsgDictionaryIsReadOnly, this.GetType().FullName,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._FunctionNameRemove));
            // False tells the caller that nothing was removed, matching the ICollection contract.
            return false;
        }

        public int Count
        {
            get
            {
                return this.sourceDictionary.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Lets callers check for read-only before trying to change the dictionary, instead
                // of relying on Debug.Fail.
                return true;
            }
        }
        #endregion

        #region IDictionary implementation
        public bool ContainsKey(DictionaryKeyType key)
        {
            return this.sourceDictionary.ContainsKey(key);
        }

        public void Add(DictionaryKeyType key, DictionaryValueType value)
        {
            Debug.Fail(String.Format(CultureInfo.InvariantCulture,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._ErrorMsgDictionaryIsReadOnly, this.GetType().FullName,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._FunctionNameAdd));
        }

        public bool Remove(DictionaryKeyType key)
        {
            Debug.Fail(String.Format(CultureInfo.InvariantCulture,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._ErrorMsgDictionaryIsReadOnly, this.GetType().FullName,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._FunctionNameRemove));
            return false;
        }

        public bool TryGetValue(DictionaryKeyType key, out DictionaryValueType value)
        {
            return this.sourceDictionary.TryGetValue(key, out value);
        }

        public DictionaryValueType this[DictionaryKeyType key]
        {
            get { return this.sourceDictionary[key]; }
            // Assigning through the indexer never reaches the source; it only triggers Debug.Fail
            // in debug builds.
            set
            {
                Debug.Fail(String.Format(CultureInfo.InvariantCulture,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._ErrorMsgDictionaryIsReadOnly, this.GetType().FullName,
                ReadOnlyGenericDictionary<DictionaryKeyType, DictionaryValueType>._FunctionNameItem));
            }
        }

        public ICollection<DictionaryKeyType> Keys
        {
            // Returns the source's own key collection, not a snapshot, so it reflects later
            // changes to the source.
            get { return this.sourceDictionary.Keys; }
        }

        public ICollection<DictionaryValueType> Values
        {
            get { return this.sourceDictionary.Values; }
        }
        #endregion
    }
}
