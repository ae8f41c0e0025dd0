/*
 * Turns enum values into comma-separated member names and back, for single enums and for flag
 * enums held either as the enum type or as a plain int.
 */
using System;
using System.Linq;
using Contract = PRIVITIA.Welfare.Common.Contracts.MetaService.V2;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST
{
    public static class EnumUtils
    {
        public static string FlagsEnumIntToString<T>(int enumValue) where T : Enum
        {
            // Picks every member that shares at least one bit with enumValue, so a zero member is
            // never listed; with A=1, B=2, C=4, the value 5 gives "A,C".
            var b = Enum.GetValues(typeof(T))
                .Cast<T>()
                .Where(x => (enumValue & Convert.ToInt32(x)) != 0)
                .Select(x => Enum.GetName(typeof(T), x));

            return string.Join(",", b);

        }

        public static int StringToFlagsEnumInt<T>(string value) where T : Enum
        {
            if (string.IsNullOrEmpty(value))
                return 0;

            // Each name is parsed on its own and the results are ORed together, so "A,C" gives 1|4
            // = 5; an unknown name throws.
            return value.Split(',')
                .Select(x => (int)Enum.Parse(typeof(T), x))
                .Aggregate((x, y) => Convert.ToInt32(x) | Convert.ToInt32(y));

        }

        public static T StringToFlagsEnum<T>(string value) where T : Enum
        {
            // There is no empty check here, so null or an empty string throws instead of yielding
            // zero.
            return value.Split(',')
                .Select(x => (T)Enum.Parse(typeof(T), x))
                .Aggregate((x, y) => (T)Enum.ToObject(typeof(T), Convert.ToInt32(x) | Convert.ToInt32(y)));

        }

        public static string FlagsEnumToString<T>(T type) where T : Enum
        {
            var b = Enum.GetValues(typeof(T))
                .Cast<T>()
                .Where(x => type.HasFlag(x))
                .Select(x => Enum.GetName(typeof(T), x));

            return string.Join(",", b);
        }

        public static string EnumIntToString<T>(int enumValue) where T : Enum => Enum.GetName(typeof(T), enumValue);

        public static string EnumToString<T>(T enumValue) where T : Enum
        {
            if (enumValue == null) return "";
            return enumValue.ToString();
        } 
            
        public static T StringToEnum<T>(string stringEnum)
        {
            // Null or empty yields default(T), the zero value.
            if (string.IsNullOrEmpty(stringEnum))
                return default;
            return (T) Enum.Parse(typeof(T), stringEnum);
        }
    }
}
