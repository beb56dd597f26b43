/*
 * Marks a class with the types it provides; Provides returns the same array the params constructor
 * received, which is empty when no types are passed.
 */
using System;

namespace SOLTENOR.PluginFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SOLTENORCodeContractProviderAttribute : Attribute
    {
        private readonly Type[] _provides;
        public Type[] Provides => _provides;

        public SOLTENORCodeContractProviderAttribute(params Type[] provides)
        {
            _provides = provides;
        }
    }
}
