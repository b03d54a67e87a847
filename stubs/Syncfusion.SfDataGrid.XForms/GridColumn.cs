// Stand-in for the Syncfusion.SfDataGrid.XForms assembly: replaces its grid columns (GridColumn and the
// text, numeric, date, switch and check-box columns). A column maps one property of the row objects
// (MappingName, or DisplayBinding when given) to a cell view, and gives its header text and layout.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class GridColumn : BindableObject
    {
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(GridColumn), null, propertyChanged: Changed);
        public static readonly BindableProperty IsHiddenProperty =
            BindableProperty.Create(nameof(IsHidden), typeof(bool), typeof(GridColumn), false, propertyChanged: Changed);

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public bool IsHidden { get => (bool)GetValue(IsHiddenProperty); set => SetValue(IsHiddenProperty, value); }

        string mappingName, width;
        /// <summary>Name of the row property the cells show.</summary>
        public string MappingName { get => mappingName; set { mappingName = value; Changed(this, null, null); } }
        /// <summary>"*" for a star share, a number for a fixed width; empty leaves it to the grid's ColumnSizer.</summary>
        public string Width { get => width; set { width = value; Changed(this, null, null); } }
        public double MaximumWidth { get; set; } = double.NaN;
        public ColumnSizer? ColumnSizer { get; set; }
        public BindingBase DisplayBinding { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Start;
        public TextAlignment HeaderTextAlignment { get; set; } = TextAlignment.Start;
        public TextAlignment HeaderCaptionTextAlignment { get => HeaderTextAlignment; set => HeaderTextAlignment = value; }
        public TextAlignment VerticalContentAlignment { get; set; } = TextAlignment.Center;
        public FontAttributes HeaderFontAttribute { get; set; }
        public string RecordFont { get; set; }

        /// <summary>Raised when a property that changes the grid's layout changes.</summary>
        internal event EventHandler LayoutChanged;

        static void Changed(BindableObject bindable, object oldValue, object newValue) =>
            ((GridColumn)bindable).LayoutChanged?.Invoke(bindable, EventArgs.Empty);

        internal View CreateHeaderView()
        {
            if (HeaderTemplate != null)
                return (View)HeaderTemplate.CreateContent();
            var label = new Label { FontAttributes = HeaderFontAttribute, HorizontalTextAlignment = HeaderTextAlignment, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: this));
            return label;
        }

        /// <summary>The view of one cell; its binding context is the row object.</summary>
        internal virtual View CreateCellView()
        {
            if (CellTemplate != null)
                return (View)CellTemplate.CreateContent();
            var label = new Label { HorizontalTextAlignment = TextAlignment, VerticalTextAlignment = VerticalContentAlignment, FontFamily = RecordFont };
            label.SetBinding(Label.TextProperty, CellBinding());
            return label;
        }

        /// <summary>A fresh binding per cell: DisplayBinding's path, converter and format, else MappingName.</summary>
        internal Binding CellBinding()
        {
            if (DisplayBinding is Binding b)
                return new Binding(b.Path, b.Mode, b.Converter, b.ConverterParameter, b.StringFormat, b.Source);
            return new Binding(MappingName ?? ".", BindingMode.OneWay);
        }
    }

    public class GridTextColumn : GridColumn { }
    public class GridNumericColumn : GridColumn { }
    public class GridDateColumn : GridColumn { }

    public class GridSwitchColumn : GridColumn
    {
        internal override View CreateCellView()
        {
            var cell = new Switch { IsEnabled = false, HorizontalOptions = LayoutOptions.Center };
            cell.SetBinding(Switch.IsToggledProperty, CellBinding());
            return cell;
        }
    }

    public class GridCheckBoxColumn : GridColumn
    {
        internal override View CreateCellView()
        {
            var cell = new CheckBox { IsEnabled = false, HorizontalOptions = LayoutOptions.Center };
            cell.SetBinding(CheckBox.IsCheckedProperty, CellBinding());
            return cell;
        }
    }
}
