using System;

using PRIVITIA.Welfare.LifecareInstaller.Setup.Exceptions;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public static class StringArrayUtil
    {
        /// <summary>
        /// Converts with Convert.ChangeType, so Get&lt;int&gt;(1) on ["a","42"] gives 42. An index
        /// past the end, a null array or a value that cannot be converted all surface as
        /// LifecareInstallerException. A negative index throws ArgumentException before any lookup.
        /// </summary>
        public static T Get<T>(this string[] parts, int idx, string message = "")
        {
            if (idx < 0)
                throw new ArgumentException("negative index not supported", nameof(idx));

            try
            {
                return (T)Convert.ChangeType(parts[idx], typeof(T));
            }
            catch (Exception e)
            {
                throw new LifecareInstallerException("Unable to convert string part to requested type", e);
            }
        }
    }
}
