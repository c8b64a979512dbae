/*
 * Registers mappings in the SyncConfigurationContainer instance through chained add calls, then
 * looks them up by entity name and prints how many mappings each name returns.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.sync.configuration;
using cn.dalrerio.peltalin.sync.mapping;

namespace Examples
{
    /// <summary>002: registers mappings in SyncConfigurationContainer and reads them back by entity name.</summary>
    public static class SyncExample
    {
        public static void Run()
        {
            // SyncProduct is added twice, so its lookup shows how a repeated name is kept.
            SyncConfigurationContainer container = SyncConfigurationContainer.instance
                .add(new Mapping("SyncProduct"))
                .add(new Mapping("SyncCategory"))
                .add(new Mapping("SyncProduct"))
                .add(new Mapping("SyncPromotionRule"));

            foreach (string entityName in new[] { "SyncProduct", "SyncCategory", "SyncPromotionRule", "SyncSupplier" })
            {
                IList<Mapping> mappings = container.get(entityName);
                // The null check covers a name that was never added, such as SyncSupplier.
                if (mappings == null)
                {
                    Console.WriteLine("get(\"{0}\"): null", entityName);
                    continue;
                }
                List<string> names = new List<string>();
                foreach (Mapping mapping in mappings)
                {
                    names.Add(mapping.entityName);
                }
                Console.WriteLine("get(\"{0}\"): {1} mapping(s) [{2}]", entityName, mappings.Count, string.Join(", ", names));
            }
        }
    }
}
