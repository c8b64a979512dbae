using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using cn.dalrerio.peltalin.sync.entity;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Sync
{
    public class EntityTests
    {
        [Fact]
        public void EntityFilledFromJsonKeepsItsValuesWhenWrittenBack()
        {
            var rule = JsonConvert.DeserializeObject<SyncPromotionRule>(
                "{\"uid\":12,\"type\":\"PromotionGift\",\"customerLimitTimes\":3,\"startDatetime\":\"2026-01-02T08:30:00\"}");

            var again = JsonConvert.DeserializeObject<SyncPromotionRule>(JsonConvert.SerializeObject(rule));

            Assert.Equal(12L, again.uid);
            Assert.Equal("PromotionGift", again.type);
            Assert.Equal(3, again.customerLimitTimes);
            Assert.Equal(new DateTime(2026, 1, 2, 8, 30, 0), again.startDatetime);
        }

        [Fact]
        public void SerializableEntitySurvivesBinaryFormatter()
        {
            var employee = new SyncEmployee { uid = 7, name = "Li", enable = 1, lowestDiscount = 80 };

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, employee);
            stream.Position = 0;
            var copy = (SyncEmployee)new BinaryFormatter().Deserialize(stream);

            Assert.Equal(7L, copy.uid);
            Assert.Equal("Li", copy.name);
            Assert.Equal(1, copy.enable);
            Assert.Equal(80, copy.lowestDiscount);
        }
    }
}
