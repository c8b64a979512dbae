using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using FenreLor.CanvasControls;
using FenreLor.Layouts;
using FenreLor.Themes;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class CanvasTests
    {
        public class Item : INotifyPropertyChanged
        {
            private string name;
            private decimal price;
            public string Name { get { return name; } set { name = value; Changed("Name"); } }
            public decimal Price { get { return price; } set { price = value; Changed("Price"); } }
            public event PropertyChangedEventHandler PropertyChanged;
            private void Changed(string property) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property)); }
        }

        [Fact]
        public void Binding_pushes_the_value_and_follows_its_own_field_until_disposed()
        {
            var item = new Item { Name = "Apple", Price = 3.5m };
            var name = new VirtualControl();
            var price = new VirtualControl();
            name.DataBindings.Add(new Binding("Text", item, "Name"));
            price.DataBindings.Add(new Binding("Text", item, "Price") { FormattingEnabled = true, FormatString = "0.00", FormatInfo = CultureInfo.InvariantCulture });
            Assert.Equal("Apple", name.Text);
            Assert.Equal("3.50", price.Text);

            name.Text = "typed";
            item.Price = 4;
            Assert.Equal("typed", name.Text);
            item.Name = "Banana";
            Assert.Equal("Banana", name.Text);

            name.Dispose();
            item.Name = "Cherry";
            Assert.Equal("Banana", name.Text);
        }

        private static VirtualControlGridLayout Grid(params int[] widths)
        {
            var grid = new VirtualControlGridLayout();
            foreach (int width in widths)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            grid.RowDefinitions.Add(new RowDefinition { Height = 100 });
            return grid;
        }

        [Fact]
        public void Nested_cells_are_painted_and_take_the_click()
        {
            var vc = new VirtualControlContainer { Size = new Size(300, 150) };
            var parent = new VirtualControl { Name = "parent", Style = "Content", ClientRectangle = new Rectangle(0, 50, 300, 100), LayoutEngine = Grid(150, 150), Anchor = AnchorStyles.Top | AnchorStyles.Left };
            vc.VirtualControls.Add(parent);
            var clicks = new List<string>();
            EventHandler click = (s, e) => clicks.Add(((VirtualControl)s).Name);
            parent.Click += click;
            var cell0 = new VirtualControl { Name = "cell0", Style = "Button" };
            var cell1 = new VirtualControl { Name = "cell1", Style = "Content", LayoutEngine = Grid(75, 75) };
            var nested = new VirtualControl { Name = "nested", Style = "Button" };
            cell1.LayoutDatas["ColumnIndex"] = 1;
            nested.LayoutDatas["ColumnIndex"] = 1;
            foreach (var cell in new[] { cell0, cell1, nested })
                cell.Click += click;
            parent.VirtualControls.Add(cell0);
            parent.VirtualControls.Add(cell1);
            cell1.VirtualControls.Add(nested);

            Ui.Raise(vc, "OnMouseDown", Ui.Left(260, 100));
            Ui.Raise(vc, "OnMouseUp", Ui.Left(260, 100));
            // Pressed on cell0, released over empty canvas above the parent.
            Ui.Raise(vc, "OnMouseDown", Ui.Left(75, 100));
            Ui.Raise(vc, "OnMouseUp", Ui.Left(75, 20));

            Assert.Equal(new[] { "nested" }, clicks);
            Assert.False(parent.IsPressed);
            Assert.False(cell0.IsPressed);
            int button = ThemeManager.GetColor("BackColor", "Button", Color.Empty).ToArgb();
            Bitmap painted = Ui.Paint(vc);
            Assert.Equal(button, painted.GetPixel(75, 100).ToArgb());
            Assert.Equal(button, painted.GetPixel(260, 100).ToArgb());
            Assert.Equal(ThemeManager.GetColor("BackColor", "Content", Color.Empty).ToArgb(), painted.GetPixel(190, 100).ToArgb());

            // The parent moves up after its cells' places were worked out: the nested cell follows it.
            parent.Location = new Point(0, 0);
            Ui.Raise(vc, "OnMouseDown", Ui.Left(260, 20));
            Ui.Raise(vc, "OnMouseUp", Ui.Left(260, 20));
            Assert.Equal(new[] { "nested", "nested" }, clicks);
        }
    }
}
