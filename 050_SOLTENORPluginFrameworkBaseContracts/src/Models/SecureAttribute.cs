using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Marks a stored property that holds personal or test data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SecureAttribute : Attribute
    {
        public SecureAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
