using System.Drawing;
using System.Windows.Forms;
using FenreLor.Controls;
using FenreLor.Drawing;
using FenreLor.Themes;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class ThemeTests
    {
        private static int Theme(string key, string style)
        {
            return ThemeManager.GetColor(key, style, Color.Magenta).ToArgb();
        }

        [Theory]
        [InlineData("BackColor", null)]
        [InlineData("BackColor", "")]
        [InlineData("BackColor", "NoSuchStyle")]
        [InlineData("NoSuchKey", "Button")]
        public void GetColor_falls_back_to_the_default(string key, string style)
        {
            Assert.Equal(Color.Magenta.ToArgb(), Theme(key, style));
        }

        [Fact]
        public void Default_theme_gives_readable_button_text_and_the_styles_the_controls_use()
        {
            foreach (var style in new[] { "Button", "Content", "Header", "Panel", "ScrollBar" })
                Assert.NotEqual(Color.Magenta.ToArgb(), Theme("BackColor", style));
            Assert.NotEqual(Theme("BackColor", "Button"), Theme("ForeColor", "Button"));
            Assert.NotEqual(Theme("BackColor", "Button"), Theme("BackColor.Press", "Button"));
        }

        [Theory]
        [InlineData(ContentAlignment.TopLeft, false, TextFormatFlags.Top | TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis)]
        [InlineData(ContentAlignment.MiddleCenter, false, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine)]
        [InlineData(ContentAlignment.BottomRight, true, TextFormatFlags.Bottom | TextFormatFlags.Right | TextFormatFlags.WordBreak)]
        public void Text_flags_follow_the_alignment_and_wrapping(ContentAlignment align, bool wrap, TextFormatFlags expected)
        {
            var flags = MetroPaint.GetTextFormatFlags(align, wrap);
            Assert.Equal(expected, flags & expected);
            Assert.Equal(!wrap, flags.HasFlag(TextFormatFlags.SingleLine));
        }

        [Theory]
        [InlineData(true, "BackColor")]
        [InlineData(false, "BackColor.Disabled")]
        public void MetroButton_paints_the_theme_colour_of_its_state(bool enabled, string key)
        {
            var button = new MetroButton { Size = new Size(100, 40), Enabled = enabled };
            Assert.Equal(Theme(key, "Button"), Ui.Paint(button).GetPixel(50, 5).ToArgb());
        }

        [Fact]
        public void MetroUserControl_paints_its_header_in_the_Header_style()
        {
            var uc = new MetroUserControl { Size = new Size(100, 100) };
            uc.Paint += (s, e) => e.Graphics.FillRectangle(Brushes.Red, 0, 90, 10, 10);
            Assert.Equal(Theme("BackColor", "Header"), Ui.Paint(uc).GetPixel(50, 10).ToArgb());
            Assert.Equal(Theme("BackColor", "Content"), Ui.Paint(uc).GetPixel(50, 80).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Ui.Paint(uc).GetPixel(5, 95).ToArgb());
        }

        [Fact]
        public void NextStepButton_is_released_by_Space_and_keeps_its_chevron_at_the_right_edge_on_a_partial_repaint()
        {
            var button = new NextStepButton { Size = new Size(120, 40) };
            Ui.Raise(button, "OnKeyDown", new KeyEventArgs(Keys.Space));
            Ui.Raise(button, "OnKeyUp", new KeyEventArgs(Keys.Space));

            var bmp = Ui.Paint(button, new Rectangle(0, 0, 60, 40));

            Assert.Equal(Theme("BackColor", "Button"), bmp.GetPixel(5, 5).ToArgb());
            Assert.Equal(Theme("BorderColor", "Button"), bmp.GetPixel(118, 20).ToArgb());
            Assert.Equal(Theme("BackColor", "Button"), bmp.GetPixel(58, 20).ToArgb());
        }
    }
}
