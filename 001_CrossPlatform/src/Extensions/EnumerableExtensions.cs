/*
 * Small LINQ-style helpers over sequences and strings. Duplicates relies on IsMultiple, which
 * stops after two MoveNext calls rather than counting a whole group.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using CrossPlatform.Collection;


namespace CrossPlatform.Extensions
{
	public static class EnumerableExtensions
	{
		public static int IndexOf<T>(this IEnumerable<T> obj, T value)
		{
			return obj.IndexOf(value, null);
		}

		/// <summary>
		/// Returns the zero-based position of the first element that is equal under comparer, or
		/// -1. A null comparer means default equality, and the scan stops at the first hit.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> enumerable, T element, IEqualityComparer<T> comparer = null) {
			var count = 0;
			comparer = comparer ?? EqualityComparer<T>.Default;
			foreach (var e in enumerable) {
				if (comparer.Equals(e, element))
					return count;
				count++;
			}
			return -1;
		}

		public static IEnumerable<TSource> Duplicates<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
		{
			// Keeps every element of each key group that has two or more members; e.g. keys 1, 2,
			// 1 yield both key-1 elements.
			return source.GroupBy(selector)
				         .Where (i => i.IsMultiple())
				         .SelectMany (i => i);
		}

		//Using IEnumerable<T> extension method
		public static bool IsMultiple<T>(this IEnumerable<T> source)
		{
			var enumerator = source.GetEnumerator();
			return enumerator.MoveNext() && enumerator.MoveNext();
		}

		//Wraps a T element in a sequence and then returns it
		public static IEnumerable<T> ToIEnumerable<T>(this T item) 
		{
			yield return item;
		}

		public static string FormatInvariant(this string text, params object[] parameters)
		{
			// Uses the invariant culture, so 1.5 formats as "1.5" whatever the device's decimal
			// separator.
			return string.Format (CultureInfo.InvariantCulture, text, parameters);
		}

		public static IEnumerable<T> Values<T>(
			this IEnumerable<TreeNode<T>> nodes)
		{
			return nodes.Select (n => n.Value);
		}
	}
}
