namespace WE.Api.Models.Attributes
{
    using System;

    /// <summary>
    /// Defines whether a property can be excluded from a response.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CanBeExcludedAttribute : Attribute
    {
    }
}
