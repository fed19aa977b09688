using System.Collections.Generic;

namespace CrossPlatform.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Return the value of the item of the specified dictionary at the specified key
        /// or the default value of the type if key is not found in dictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static TValue SafeValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null || key == null)
            {
                return default(TValue);
            }

            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                return default(TValue);
            }

            return value;
        }

        public static TValue SafeValue<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null || key == null)
            {
                return default(TValue);
            }

            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                return default(TValue);
            }

            return value;
        }

        public static TReturn SafeValue<TKey, TValue, TReturn>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null || key == null)
            {
                return default(TReturn);
            }

            TValue value;
            if (!dictionary.TryGetValue(key, out value) || !(value is TReturn))
            {
                return default(TReturn);
            }

            return (TReturn)(object)value;
        }
    }
}
