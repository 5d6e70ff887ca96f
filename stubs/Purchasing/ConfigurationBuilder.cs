// Stand-in for Unity IAP's configuration (UnityEngine.Purchasing and .Extension; Unity IAP is a package not part of
// this project): the purchasing module of a store, the builder of the product list and the store's configuration.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IStoreConfiguration
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum AppStore
    {
        GooglePlay
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
    }

    public class StandardPurchasingModule : IPurchasingModule, IGooglePlayConfiguration
    {
        StandardPurchasingModule()
        {
        }

        // The module of the given store, which configures itself through IGooglePlayConfiguration.
        public static StandardPurchasingModule Instance(AppStore androidStore)
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        readonly IPurchasingModule m_Module;
        readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();

        ConfigurationBuilder(IPurchasingModule module)
        {
            m_Module = module;
        }

        internal IEnumerable<ProductDefinition> products { get { return m_Products; } }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            foreach (ProductDefinition product in products)
            {
                m_Products.Add(product);
            }
            return this;
        }

        // The store's configuration, when the module's store is configured through T.
        public T Configure<T>() where T : IStoreConfiguration
        {
            return m_Module is T ? (T)m_Module : default(T);
        }
    }
}
