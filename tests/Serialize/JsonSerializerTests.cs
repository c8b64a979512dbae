using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using BelteNia.Comm.Serialize;
using Xunit;

namespace Tests.Serialize
{
    public enum Color { Red, Green, Blue }

    public class Item
    {
        public string Code { get; set; }
        public int Qty { get; set; }
        public decimal Price { get; set; }
    }

    public class Order
    {
        public string No { get; set; }
        public string Note { get; set; }
        public int Count { get; set; }
        public double Rate { get; set; }
        public DateTime Time { get; set; }
        public Color Color { get; set; }
        public int? Table { get; set; }
        public decimal? Tip { get; set; }
        public DateTime? Closed { get; set; }
        public List<Item> Items { get; set; }
        public int[] Codes { get; set; }
    }

    [JsonSerializable("Device")]
    public class Device
    {
        [JsonField("DId")]
        public string DeviceId { get; set; }
        [JsonField]
        public int Port { get; set; }
        public string Unmapped { get; set; }
    }

    public class Account
    {
        public string Name { get; set; }
        [JsonIgnore]
        public string Password { get; set; }
    }

    [JsonSerializable("Shade")]
    public enum Shade { Light, Dark }

    [JsonSerializable("Tagged", AllProperties = true)]
    public class Tagged
    {
        public string Name { get; set; }
    }

    public class Stamp
    {
        public int N { get; set; }
        public long L { get; set; }
        public DateTime Day { get; set; }
    }

    public class Mark
    {
        public char Letter { get; set; }
        public double Rate { get; set; }
    }

    public class JsonSerializerTests
    {
        /// <summary>
        /// Note and Tip stay null while the nullable Table and Closed are set, so one round trip
        /// covers both null and filled members.
        /// </summary>
        private static Order NewOrder()
        {
            return new Order
            {
                No = "A1",
                Count = 2,
                Rate = 0.5,
                Time = new DateTime(2024, 3, 15, 10, 20, 30),
                Color = Color.Blue,
                Table = 7,
                Closed = new DateTime(2024, 3, 15, 11, 0, 0),
                Items = new List<Item> { new Item { Code = "c1", Qty = 1, Price = 9.9m } },
                Codes = new[] { 1, 2 }
            };
        }

        [Fact]
        public void WritesToStringStreamAndFile()
        {
            Item item = new Item { Code = "c1", Qty = 2, Price = 9.9m };
            // All three outputs must match this compact text: no whitespace, members in
            // declaration order, and decimal 9.9 unquoted.
            const string expected = "{\"Code\":\"c1\",\"Qty\":2,\"Price\":9.9}";

            Assert.Equal(expected, JsonSerializer.Serialize(item));

            MemoryStream ms = new MemoryStream();
            JsonSerializer.Serialize(ms, item);
            // The stream must hold UTF-8 with no byte order mark, or the decoded text would not
            // equal the string.
            Assert.Equal(expected, Encoding.UTF8.GetString(ms.ToArray()));

            string path = Path.GetTempFileName();
            try
            {
                JsonSerializer.SerializeFile(path, item);
                Assert.Equal(expected, File.ReadAllText(path));
            }
            finally
            {
                // The temp file is removed even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void CharsAndFractionsAreWrittenAsJsonNumbersInAnyCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator, so culture-sensitive
            // formatting would write 0,00001 and break the JSON.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // A char is written as its numeric code ('A' becomes 65). 0.00001 must appear in
                // plain decimal form, not exponent form.
                string json = JsonSerializer.Serialize(new Mark { Letter = 'A', Rate = 0.00001 });

                Assert.Equal("{\"Letter\":65,\"Rate\":0.00001}", json);
                Mark back = JsonSerializer.Deserialize<Mark>(json);
                Assert.Equal('A', back.Letter);
                Assert.Equal(0.00001, back.Rate);
            }
            finally
            {
                // Restores the thread culture so later tests on this thread are unaffected.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ReadsUntypedTree()
        {
            // The untyped reader accepts comments, unquoted names and single-quoted strings.
            // Lookup ignores case, so "a" is found as "A" and "B" as "b".
            JsonObject o = (JsonObject)JsonSerializer.Deserialize("{\"a\":1, /* note */ B:'x', c:[1,2.5,\"s\",null,true], d:{e:3000000000}}");

            Assert.Equal(1, o["A"]);
            Assert.Equal("x", o["b"]);
            // Whole numbers come back as int and fractions as decimal (2.5m). Arrays come back as
            // object[] that keep null and true.
            Assert.Equal(new object[] { 1, 2.5m, "s", null, true }, (object[])o["c"]);
            // 3000000000 exceeds int range, so it is read as long.
            Assert.Equal(3000000000L, ((JsonObject)o["d"])["e"]);
        }

        [Fact]
        public void ReadsFromStreamAndFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "[{\"Code\":\"c1\"},2]");
                // With no target type, a top-level array becomes object[] holding a JsonObject and
                // an int.
                object[] fromFile = (object[])JsonSerializer.DeserializeFile(path);
                Assert.Equal("c1", ((JsonObject)fromFile[0])["Code"]);
                Assert.Equal(2, fromFile[1]);
            }
            finally
            {
                File.Delete(path);
            }
            // Price is absent from the text, so it keeps its default.
            Item fromStream = JsonSerializer.Deserialize<Item>(new MemoryStream(Encoding.UTF8.GetBytes("{\"Code\":\"c2\",\"Qty\":3}")));
            Assert.Equal("c2", fromStream.Code);
            Assert.Equal(3, fromStream.Qty);
        }

        [Fact]
        public void TypedRoundTripKeepsNullStringAndNullableMembers()
        {
            // Writing the read-back order must give identical text, so every member type here
            // survives a full cycle.
            string json = JsonSerializer.Serialize(NewOrder());

            Order back = JsonSerializer.Deserialize<Order>(json);

            Assert.Equal(json, JsonSerializer.Serialize(back));
            Assert.Null(back.Note);
            Assert.Null(back.Tip);
            Assert.Equal(7, back.Table);
            Assert.Equal(new DateTime(2024, 3, 15, 11, 0, 0), back.Closed);
            Assert.Equal(new DateTime(2024, 3, 15, 10, 20, 30), back.Time);
            Assert.Equal(Color.Blue, back.Color);
            Assert.Equal(9.9m, back.Items[0].Price);
            Assert.Equal(new[] { 1, 2 }, back.Codes);
        }

        [Fact]
        public void MissingOrNullMembersGetDefaults()
        {
            // An explicit null and an absent member both give the default: null for references and
            // nullables, 0 for numbers, and the first enum value.
            Order o = JsonSerializer.Deserialize<Order>("{\"No\":\"A1\",\"Note\":null,\"Table\":null}");

            Assert.Equal("A1", o.No);
            Assert.Null(o.Note);
            Assert.Null(o.Table);
            Assert.Equal(0d, o.Rate);
            Assert.Equal(Color.Red, o.Color);
            Assert.Null(o.Items);
        }

        [Fact]
        public void AttributesMapMembers()
        {
            Device d = new Device { DeviceId = "X", Port = 80, Unmapped = "u" };
            Account a = new Account { Name = "n", Password = "p" };

            // With JsonSerializable on the class, only JsonField members are written, under the
            // given name (DId) or else the property name. JsonIgnore drops Password from an
            // unmarked class.
            Assert.Equal("{\"DId\":\"X\",\"Port\":80}", JsonSerializer.Serialize(d));
            Assert.Equal("{\"Name\":\"n\"}", JsonSerializer.Serialize(a));
            // Reading uses the same mapping, so Unmapped stays null even though the text holds it.
            Device back = JsonSerializer.Deserialize<Device>("{\"DId\":\"Y\",\"Port\":81,\"Unmapped\":\"u\"}");
            Assert.Equal("Y", back.DeviceId);
            Assert.Equal(81, back.Port);
            Assert.Null(back.Unmapped);
        }

        [Fact]
        public void DeserializeToArrayTakesOneTypePerPosition()
        {
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes("[{Code:'a',Qty:1}, 5, {x:1}]"));

            // Each type applies to the element at the same position, so 5 becomes long. The third
            // element has no type and stays a JsonObject.
            object[] values = JsonSerializer.DeserializeToArray(ms, new[] { typeof(Item), typeof(long) }, null);

            Assert.Equal("a", ((Item)values[0]).Code);
            Assert.Equal(5L, values[1]);
            Assert.IsType<JsonObject>(values[2]);
        }

        [Fact]
        public void DefinedTypesNameEnumsAndClassTags()
        {
            // Registration lets an enum be written as a bare Type.Member and lets a class tag
            // choose the type on read.
            JsonSerializer.AddDefinedTypes(typeof(Shade), typeof(Tagged));
            JsonObject o = new JsonObject().SetValue("S", Shade.Dark);
            JsonSerializeOptions classType = new JsonSerializeOptions { Flags = JsonSerializeFlag.WriteClassType };

            Assert.Equal("{\"S\":Shade.Dark}", o.ToString());
            // The enum member name is matched ignoring case ("dark").
            Assert.Equal(Shade.Dark, ((JsonObject)JsonSerializer.Deserialize("{\"S\":Shade.dark}"))["S"]);
            string tagged = JsonSerializer.Serialize(new Tagged { Name = "t" }, classType);
            // WriteClassType puts a "class" member first, holding the attribute's name. Untyped
            // Deserialize uses it to build a Tagged. AllProperties writes Name without JsonField.
            Assert.Equal("{\"class\":\"Tagged\",\"Name\":\"t\"}", tagged);
            Assert.Equal("t", ((Tagged)JsonSerializer.Deserialize(tagged)).Name);
        }

        /// <summary>
        /// Every flag's output must read back: tab indentation, unquoted names, and value suffixes
        /// (1I, 2L, the date as yyyyMMddHHmmss then T). With no suffix the date is quoted as
        /// "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        [Theory]
        [InlineData(JsonSerializeFlag.UseIndent, "{\n\t\"N\":1,\n\t\"L\":2,\n\t\"Day\":\"2024-01-02 03:04:05\"}")]
        [InlineData(JsonSerializeFlag.IgnoreQuoteName, "{N:1,L:2,Day:\"2024-01-02 03:04:05\"}")]
        [InlineData(JsonSerializeFlag.WriteValueType, "{\"N\":1I,\"L\":2L,\"Day\":20240102030405T}")]
        public void FormatFlagsWriteAndReadBack(JsonSerializeFlag flag, string expected)
        {
            Stamp s = new Stamp { N = 1, L = 2, Day = new DateTime(2024, 1, 2, 3, 4, 5) };

            // Indented output uses the platform newline. It is normalised to "\n" so the expected
            // text holds everywhere.
            string json = JsonSerializer.Serialize(s, new JsonSerializeOptions { Flags = flag }).Replace(Environment.NewLine, "\n");

            Assert.Equal(expected, json);
            Stamp back = JsonSerializer.Deserialize<Stamp>(json);
            Assert.Equal(s.Day, back.Day);
            Assert.Equal(2L, back.L);
        }

        /// <summary>
        /// Each input has a single fault: a missing colon, a missing comma, an empty element, an
        /// unknown token, an enum of an unregistered type, or a number with two points.
        /// </summary>
        [Theory]
        [InlineData("{\"a\" 1}")]
        [InlineData("{\"a\":1 \"b\":2}")]
        [InlineData("[1,,2]")]
        [InlineData("{\"a\":#}")]
        [InlineData("{\"a\":Nowhere.X}")]
        [InlineData("{\"Qty\":1.2.3}")]
        public void MalformedInputThrowsJsonSerializeException(string json)
        {
            JsonSerializeException e = Assert.Throws<JsonSerializeException>(() => JsonSerializer.Deserialize<Item>(json));

            // Failures while reading report IsSerialize as false.
            Assert.False(e.IsSerialize);
        }
    }
}
