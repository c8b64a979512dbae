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
        public void Collection_hands_container_and_parent_to_the_items()
        {
            var parent = new VirtualControl();
            var child = new VirtualControl();
            var grandchild = new VirtualControl();
            parent.VirtualControls.Add(child);
            child.VirtualControls.Add(grandchild);
            Assert.Same(parent, child.Parent);
            Assert.Null(child.Container);

            var vc = new VirtualControlContainer();
            vc.VirtualControls.Add(parent);

            Assert.Null(parent.Parent);
            Assert.Same(vc, parent.Container);
            Assert.Same(vc, child.Container);
            Assert.Same(vc, grandchild.Container);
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

        [Fact]
        public void Nested_cells_are_painted_and_take_the_click()
        {
            var vc = new VirtualControlContainer { Size = new Size(300, 100) };
            var grid = new VirtualControlGridLayout();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 100 });
            var parent = new VirtualControl { Name = "parent", Style = "Content", ClientRectangle = new Rectangle(0, 0, 300, 100), LayoutEngine = grid, Anchor = AnchorStyles.Top | AnchorStyles.Left };
            vc.VirtualControls.Add(parent);
            var clicks = new List<string>();
            parent.Click += (s, e) => clicks.Add("parent");
            for (int c = 0; c < 2; c++)
            {
                var cell = new VirtualControl { Name = "cell" + c, Style = "Button" };
                cell.LayoutDatas["ColumnIndex"] = c;
                cell.Click += (s, e) => clicks.Add(((VirtualControl)s).Name);
                parent.VirtualControls.Add(cell);
            }

            Ui.Raise(vc, "OnMouseDown", Ui.Left(200, 50));
            Ui.Raise(vc, "OnMouseUp", Ui.Left(200, 50));

            Assert.Equal(new[] { "cell1" }, clicks);
            Assert.False(parent.IsPressed);
            Assert.Equal(ThemeManager.GetColor("BackColor", "Button", Color.Empty).ToArgb(), Ui.Paint(vc).GetPixel(200, 50).ToArgb());
        }
    }
}
