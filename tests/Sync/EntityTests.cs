using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using cn.dalrerio.peltalin.sync.entity;
using Xunit;

namespace Tests.Sync
{
    public class EntityTests
    {
        [Fact]
        public void SerializableEntitySurvivesBinaryFormatter()
        {
            // uid is a long, so 7 is compared as 7L.
            var employee = new SyncEmployee { uid = 7, name = "Li", enable = 1, lowestDiscount = 80 };

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, employee);
            // Rewinds the stream, since after writing it sits at the end and reading there finds
            // no data.
            stream.Position = 0;
            var copy = (SyncEmployee)new BinaryFormatter().Deserialize(stream);

            Assert.Equal(7L, copy.uid);
            Assert.Equal("Li", copy.name);
            Assert.Equal(1, copy.enable);
            Assert.Equal(80, copy.lowestDiscount);
        }
    }
}
