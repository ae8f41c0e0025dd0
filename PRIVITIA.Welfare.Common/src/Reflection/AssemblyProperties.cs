using System;
using System.Reflection;

namespace PRIVITIA.Welfare.Common.Reflection
{
    public class AssemblyProperties
    {
        public string Name {get;set;}
        public string FullName { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string Product { get; set; }
        public string Copyright { get; set; }

        /// <summary>
        /// A null assembly throws at the first GetName call, before any property is set; each
        /// GetName call builds its own AssemblyName, so Name and Version come from separate
        /// objects.
        /// </summary>
        public static AssemblyProperties LoadProperties(Assembly assembly)
        {
            AssemblyProperties ai = new AssemblyProperties();
            ai.Name = assembly.GetName().Name;
            ai.FullName = assembly.FullName;
            ai.Version = assembly.GetName().Version.ToString();

            // Each attribute is copied only when exactly one instance is found; when none is found
            // the property is left null.
            object[] attrs = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (attrs.Length == 1)
            {
                AssemblyDescriptionAttribute ada = (AssemblyDescriptionAttribute)attrs[0];
                ai.Description = ada.Description;
            }

            attrs = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (attrs.Length == 1)
            {
                AssemblyProductAttribute apa = (AssemblyProductAttribute)attrs[0];
                ai.Product = apa.Product;
            }

            attrs = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attrs.Length == 1)
            {
                AssemblyCopyrightAttribute aca = (AssemblyCopyrightAttribute)attrs[0];
                ai.Copyright = aca.Copyright;
            }

            return ai;
        }
    }
}
