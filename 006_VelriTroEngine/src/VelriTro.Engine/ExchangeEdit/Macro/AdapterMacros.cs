/*
 * Factory helpers that pair a configuration with a container to build adapters. The buffer and
 * file shortcuts clone the caller's configuration first, so settings the adapter writes back while
 * reading, such as line breaks and delimiters, stay on the copy. CreateAdaptor picks a factory by
 * the configuration's type from a static map in which only ConfigurationCSV is registered.
 */
using System;

using WelmeLio.Core.Collections;
using WelmeLio.Core.Text.Extensions;

using VelriTro.Engine.ExchangeEdit.Container;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Configuration;
using VelriTro.Engine.ExchangeEdit.Adapter;

namespace VelriTro.Engine.ExchangeEdit.Macro
{
    public static class AdapterMacros
    {
        private static readonly TypeToValueMappper<Func<IConfiguration, IContainer, IAdapter>> s_adaptorMap;
        static AdapterMacros()
        {
            s_adaptorMap = new TypeToValueMappper<Func<IConfiguration, IContainer, IAdapter>>();
            s_adaptorMap.Add<ConfigurationCSV>(CreateCSVAdaptor);
        }

        public static IAdapter CreateCSVBufferAdaptor(string bufferText, IConfiguration configuration)
        {
            BufferContainer container = new BufferContainer(bufferText);
            // A null configuration gives a null clone, which CreateCSVAdaptor replaces with a
            // default ConfigurationCSV.
            return (configuration?.Clone() as IConfiguration).CreateCSVAdaptor(container);
        }

        public static IAdapter CreateCSVFileAdaptor(string fileName, IConfiguration configuration)
        {
            FileContainer container = new FileContainer(fileName);
            return (configuration?.Clone() as IConfiguration).CreateCSVAdaptor(container);
        }

        /// <summary>
        /// Returns null when the configuration is null or its clone is not a BaseConfiguration.
        /// </summary>
        public static IAdapter CreateEmptyAdaptor(this IConfiguration configuration, IContainer container)
        {
            BaseConfiguration config = configuration?.Clone() as BaseConfiguration;
            if (config != null)
                return new AdaptorEmpty(config, container);
            return null;
        }

        /// <summary>
        /// Unlike the shortcuts, this passes the configuration through without cloning it.
        /// </summary>
        public static IAdapter CreateAdaptor(this IConfiguration configuration, IContainer container)
        {
            Func<IConfiguration, IContainer, IAdapter> adaptorFunctor = s_adaptorMap.Resolve(configuration);
            return adaptorFunctor(configuration, container);
        }

        public static IAdapter CreateCSVAdaptor(this IConfiguration configuration, IContainer container)
        {
            // A ConfigurationCSV is used as it is. Any other configuration is copied into a new
            // default ConfigurationCSV through SetFrom, which takes only the shared base fields.
            ConfigurationCSV config = configuration as ConfigurationCSV;
            if (config == null)
            {
                config = new ConfigurationCSV();
                config.SetFrom(configuration);
            }
            return new AdaptorCSV(config, container);
        }

    }
}
