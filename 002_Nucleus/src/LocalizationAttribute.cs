using System;


namespace Nucleus
{
    /// <summary>
    /// Attribute that tells the localization manager to store the string targeted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizationAttribute : Attribute
    {
        public LocalizationAttribute() { }
    }

}
