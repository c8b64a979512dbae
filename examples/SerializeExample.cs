/*
 * Round-trips a Ticket through JsonSerializer. The object is written to a JSON string and printed,
 * then read back as a typed Ticket whose fields and lines are printed for comparison.
 */
using System;
using System.Collections.Generic;
using BelteNia.Comm.Serialize;

namespace Examples
{
    /// <summary>006: writes an object to JSON and reads it back typed.</summary>
    public static class SerializeExample
    {
        public class Line
        {
            public string Code { get; set; }
            public int Qty { get; set; }
            public decimal Price { get; set; }
        }

        public class Ticket
        {
            /// <summary>
            /// JsonField("No") makes the JSON key No instead of TicketNo.
            /// </summary>
            [JsonField("No")]
            public string TicketNo { get; set; }
            public string Note { get; set; }
            public DateTime Time { get; set; }
            public int? Table { get; set; }
            public List<Line> Lines { get; set; }
        }

        public static void Run()
        {
            // Note is left null to show how a null string comes back; the read side prints it as
            // (null).
            Ticket ticket = new Ticket
            {
                TicketNo = "T-1001",
                Time = new DateTime(2024, 3, 15, 10, 20, 30),
                Table = 4,
                Lines = new List<Line> { new Line { Code = "cola", Qty = 2, Price = 3.5m }, new Line { Code = "chips", Qty = 1, Price = 6.9m } }
            };

            string json = JsonSerializer.Serialize(ticket);
            Console.WriteLine("written: " + json);

            Ticket back = JsonSerializer.Deserialize<Ticket>(json);
            // The explicit format fixes the time's text, so the output doesn't depend on the
            // culture's date pattern.
            Console.WriteLine("read:    {0} at {1:yyyy-MM-dd HH:mm:ss}, table {2}, note {3}, {4} lines",
                back.TicketNo, back.Time, back.Table, back.Note ?? "(null)", back.Lines.Count);
            foreach (Line line in back.Lines)
                Console.WriteLine("         {0} x{1} at {2}", line.Code, line.Qty, line.Price);
        }
    }
}
