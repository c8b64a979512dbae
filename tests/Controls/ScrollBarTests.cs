using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenreLor.Controls;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class ScrollBarTests
    {
        [Fact]
        public void Values_clamp_to_the_reachable_range_without_raising_Scroll()
        {
            var bar = new MetroScrollBar();
            bar.Scroll += (s, e) => Assert.Fail("Scroll from code");
            bar.LargeChange = 30;
            bar.Maximum = 129;
            bar.Value = 500;
            Assert.Equal(100, bar.Value);
            bar.Value = -5;
            Assert.Equal(0, bar.Value);
            bar.Value = 80;
            bar.Maximum = 59;
            Assert.Equal(30, bar.Value);
        }

        [Fact]
        public void Track_click_wheel_and_thumb_drag_raise_Scroll()
        {
            var bar = new MetroScrollBar { Size = new Size(10, 200), Maximum = 199, LargeChange = 50 };
            var events = new List<string>();
            bar.Scroll += (s, e) => events.Add(e.Type + " " + e.OldValue + "->" + e.NewValue);

            Ui.Raise(bar, "OnMouseDown", Ui.Left(5, 150));
            Ui.Raise(bar, "OnMouseUp", Ui.Left(5, 150));
            Ui.Raise(bar, "OnMouseWheel", Ui.Left(5, 150, -120));
            Ui.Raise(bar, "OnMouseDown", Ui.Left(5, 70));
            Ui.Raise(bar, "OnMouseMove", Ui.Left(5, 300));
            Ui.Raise(bar, "OnMouseUp", Ui.Left(5, 300));

            Assert.Equal(new[] { "LargeIncrement 0->50", "SmallIncrement 50->69", "ThumbTrack 69->150", "ThumbPosition 150->150" }, events);
        }

        [Fact]
        public void Scrollable_panel_keeps_the_position_its_bar_scrolled_to()
        {
            using (var form = new Form { ClientSize = new Size(300, 300), ShowInTaskbar = false })
            {
                var sp = new MetroScrollablePanel { Size = new Size(200, 200), VerticalScrollbar = true, AutoScrollbar = true };
                for (int i = 0; i < 20; i++)
                    sp.InnerPanel.Controls.Add(new Label { Text = "Line " + i, Location = new Point(5, 5 + i * 25) });
                form.Controls.Add(sp);
                form.Show();
                Ui.Pump(700);
                var bar = sp.Controls.OfType<MetroScrollBar>().First(b => b.Orientation == MetroScrollOrientation.Vertical);

                Ui.Raise(bar, "OnMouseDown", Ui.Left(5, 5));
                Ui.Raise(bar, "OnMouseMove", Ui.Left(5, 100));
                Ui.Raise(bar, "OnMouseUp", Ui.Left(5, 100));
                int value = bar.Value;
                Ui.Pump(700);

                Assert.True(value > 0);
                Assert.Equal(value, bar.Value);
                Assert.Equal(-value, sp.InnerPanel.AutoScrollPosition.Y);
            }
        }
    }
}
