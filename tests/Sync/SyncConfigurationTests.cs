using System;
using cn.dalrerio.peltalin.sync.configuration;
using cn.dalrerio.peltalin.sync.mapping;
using cn.dalrerio.peltalin.sync.sqlbuilder;
using cn.dalrerio.peltalin.sync.subscription;
using Xunit;

namespace Tests.Sync
{
    public class SyncConfigurationTests
    {
        /// <summary>
        /// An empty subclass is enough here, because the test checks only that these instances are
        /// kept.
        /// </summary>
        private class TestDialect : Dialect
        {
        }

        private class TestConsumer : Consumer
        {
            public void consume(SyncDefinition syncDefinition, ConsumptionResult consumptionResult)
            {
            }
        }

        [Fact]
        public void ContainerChainsSettersAndGroupsMappingsByEntityName()
        {
            var dialect = new TestDialect();
            var consumer = new TestConsumer();
            var first = new Mapping("TestSyncProduct");
            var second = new Mapping("TestSyncProduct");

            // instance is shared, so these mappings outlive the test. The TestSync names keep them
            // apart from names used in other tests. Each setter returns the same container, which
            // makes the chain possible.
            var container = SyncConfigurationContainer.instance
                .setDialect(dialect)
                .add(first)
                .add(new Mapping("TestSyncCategory"))
                .add(second)
                .addConsumer(consumer);

            Assert.Same(SyncConfigurationContainer.instance, container);
            Assert.Same(dialect, container.dialect);
            // Mappings with the same entity name are grouped in insertion order. An unknown name
            // gives null, not an empty list.
            Assert.Equal(new[] { first, second }, container.get("TestSyncProduct"));
            Assert.Null(container.get("TestSyncUnknown"));
            Assert.Contains(consumer, container.consumers);
            // The container's get returns the very list held by its mapping collection.
            Assert.Same(container.get("TestSyncProduct"), container.mappingCollection.get("TestSyncProduct"));
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 2)]
        public void AddRangeEmptiesTheCollectionFirstOnlyWithIsClear(bool isClear, int productMappings)
        {
            var collection = new MappingCollection()
                .add(new Mapping("SyncProduct"))
                .add(new Mapping("SyncCategory"));

            // When isClear is true, existing mappings are removed first, so only the new
            // SyncProduct remains and SyncCategory is gone. Otherwise the new one is appended.
            collection.addRange(new[] { new Mapping("SyncProduct") }, isClear);

            Assert.Equal(productMappings, collection.get("SyncProduct").Count);
            Assert.Equal(isClear, collection.get("SyncCategory") == null);
        }

        [Fact]
        public void AddingAMappingWithoutEntityNameThrows()
        {
            // A mapping with a null entity name raises ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new MappingCollection().add(new Mapping(null)));
        }
    }
}
