/*
 * Orders arrays by length first and then element by element, reducing every result to -1, 0 or 1;
 * for example [9] sorts before [1, 2] because it is shorter.
 */
using System;

namespace PRIVITIA.Welfare.Common.Lang {

    public static class ArrayExtensions {
        public static int CompareTo<T>(this T[] lhs, T[] rhs) where T : IComparable {
            if (lhs.Length > rhs.Length) return 1;
            if (lhs.Length < rhs.Length) return -1;
            for (var i = 0; i < lhs.Length; i++) {
                var result = lhs[i].CompareTo(rhs[i]);
                if (result > 0) return 1;
                if (result < 0) return -1;
            }
            return 0;
        }
    }
}
