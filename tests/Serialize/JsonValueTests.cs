using System;
using System.Collections.Generic;
using System.Data;
using BelteNia.Comm.Serialize;
using Xunit;

namespace Tests.Serialize
{
    public class JsonValueTests
    {
        [Fact]
        public void BuildsAndQueriesJsonObjectAndArray()
        {
            JsonArray tags = new JsonArray();
            tags.Add("a");
            tags.Add(2);
            JsonObject o = new JsonObject()
                .SetValue("Id", 7)
                .SetValue("Tags", tags)
                .SetValue("Item", new JsonObject().SetValue("Code", "c1").SetValue("Qty", "3"));

            // Output keeps insertion order. The string "3" stays quoted even though it looks
            // numeric.
            Assert.Equal("{\"Id\":7,\"Tags\":[\"a\",2],\"Item\":{\"Code\":\"c1\",\"Qty\":\"3\"}}", o.ToString());
            // Names match ignoring case, and the stored int 7 is converted to long.
            Assert.Equal(7L, o.GetValue<long>("id"));
            // A nested JsonObject converts to Item, turning the string "3" into the int Qty.
            Assert.Equal(3, o.GetValue<Item>("Item").Qty);
            // A missing name returns the given default.
            Assert.Equal(-1, o.GetValue("Missing", -1));
            JsonObject back = (JsonObject)JsonSerializer.Deserialize(o.ToString());
            Assert.Equal(new object[] { "a", 2 }, back.GetValue<object[]>("Tags"));
        }

        /// <summary>
        /// Each case is value, target type, expected. An empty string gives 0, "1" gives true, the
        /// int 20240102 is read as yyyyMMdd, and a mixed list gives int[].
        /// </summary>
        public static IEnumerable<object[]> Conversions()
        {
            yield return new object[] { "12", typeof(int), 12 };
            yield return new object[] { "", typeof(int), 0 };
            yield return new object[] { "1", typeof(bool), true };
            yield return new object[] { 20240102, typeof(DateTime), new DateTime(2024, 1, 2) };
            yield return new object[] { 5L, typeof(int?), 5 };
            yield return new object[] { "2024-01-02", typeof(DateTime?), new DateTime(2024, 1, 2) };
            yield return new object[] { new List<object> { 1, "2" }, typeof(int[]), new[] { 1, 2 } };
        }

        [Theory]
        [MemberData(nameof(Conversions))]
        public void ConvertValueIsLoose(object value, Type toType, object expected)
        {
            Assert.Equal(expected, JsonSerializer.ConvertValue(value, toType));
        }

        [Fact]
        public void MovesDataRowToJsonAndBack()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amt", typeof(decimal));
            table.Columns.Add("Paid", typeof(DateTime));
            // A DBNull cell is written as JSON null.
            DataRow row = table.Rows.Add(1, "a", 2.5m, DBNull.Value);

            Assert.Equal("{\"Id\":1,\"Name\":\"a\",\"Amt\":2.5,\"Paid\":null}", JsonSerializer.ConvertFromRow(row).ToString());

            // Names match columns ignoring case, '7' converts to the int column, and null becomes
            // DBNull. Amt is absent from the object and keeps 2.5.
            JsonSerializer.FillToRow((JsonObject)JsonSerializer.Deserialize("{id:'7',name:null,paid:null}"), row);

            Assert.Equal(7, row["Id"]);
            Assert.Equal(DBNull.Value, row["Name"]);
            Assert.Equal(2.5m, row["Amt"]);
            Assert.Equal(DBNull.Value, row["Paid"]);
        }
    }
}
