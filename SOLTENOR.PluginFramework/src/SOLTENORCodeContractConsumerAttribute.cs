/*
 * Marks a class with the types it consumes; the params array the constructor receives is stored as
 * given and returned by Consumes.
 */
using System;
namespace SOLTENOR.PluginFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SOLTENORCodeContractConsumerAttribute : Attribute
    {
        private readonly Type[] _consumes;

        public Type[] Consumes => _consumes;

        public SOLTENORCodeContractConsumerAttribute(params Type[] consumes)
        {
            _consumes = consumes;
        }
    }
}
