// Stand-in for the outside WCF client library: instead of opening a channel to the fax server,
// the client hands out the stand-in fax server's implementation of the contract (see README).
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace LANDETRO.Common.WCF.Base
{
    public class WCFClient<TContract, TInspector> : IDisposable
        where TContract : class
    {
        /// <summary>
        /// The one shared instance of the public non-abstract class of this assembly that
        /// implements the contract.
        /// </summary>
        public TContract Client
        {
            get { return (TContract)ContractImplementations.Get(typeof(TContract)); }
        }

        public void Dispose()
        {
        }
    }

    internal static class ContractImplementations
    {
        private static readonly ConcurrentDictionary<Type, Lazy<object>> instances = new ConcurrentDictionary<Type, Lazy<object>>();

        public static object Get(Type contract)
        {
            return instances.GetOrAdd(contract, c => new Lazy<object>(() => Create(c))).Value;
        }

        private static object Create(Type contract)
        {
            Type implementation = typeof(ContractImplementations).Assembly.GetTypes()
                .Single(t => t.IsPublic && t.IsClass && !t.IsAbstract && contract.IsAssignableFrom(t));
            return Activator.CreateInstance(implementation);
        }
    }
}
