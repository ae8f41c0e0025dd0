/*
 * Adds string-list helpers that take an explicit StringComparison: a membership test, removal of
 * the first match or of every match, and a check that a list begins with a given sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Lang {
    public static class IEnumerableStringExtensions {
        public static bool Contains(this IEnumerable<string> list, string str, StringComparison stringComparison) {
            // str is the receiver of Equals, so it must not be null; null items in the list just
            // compare unequal.
            return list.Any(item => str.Equals(item, stringComparison));
        }

        public static void Remove(this List<string> list, string str, StringComparison stringComparison) {
            // Only the first matching entry is removed; later duplicates stay.
            var index = list.FindIndex(s => s.Equals(str, stringComparison));
            if (index >= 0)
                list.RemoveAt(index);
        }

        public static void RemoveAll(this List<string> list, string str, StringComparison stringComparison) {
            list.RemoveAll(s => s.Equals(str, stringComparison));
        }

        /// <summary>
        /// Returns false when either list is null or the prefix is longer than the list, and true
        /// for an empty prefix; for example ["a","b","c"] starts with ["A","B"] under
        /// OrdinalIgnoreCase.
        /// </summary>
        public static bool StartsWith(this List<string> list, IReadOnlyList<string> expectations, StringComparison comparisonType) {
            if (list == null || expectations == null)
                return false;
            if (expectations.Count > list.Count)
                return false;

            var result = true;
            for (var i = 0; i < expectations.Count; ++i) {
                var str = list[i];
                var expectation = expectations[i];
                if (str.Equals(expectation, comparisonType) == false) {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
