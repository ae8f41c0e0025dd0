namespace WE.Api.Models.Attributes
{
    using System;

    /// <summary>
    /// Defines whether a property must be explicitly included in a response.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MustBeExplicitlyIncludedAttribute : Attribute
    {
    }
}
