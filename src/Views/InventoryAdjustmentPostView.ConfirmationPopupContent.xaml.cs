/*
 * Builds a DataTemplate whose content is a white horizontal row holding a data grid of
 * out-of-stock items and a gray text label. Both controls take their data from bindings on the
 * template's binding context, and each has its own visibility flag, so they can be shown or hidden
 * separately.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using LorroTix.Models;
using LorroTix.ViewModels;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class InventoryAdjustmentPostView : ContentPage
	{
		private DataTemplate CreateConfirmationPopupTemplate()
		{
			// The factory runs each time the template is instantiated, so every use gets new
			// controls.
			return new DataTemplate(() =>
			{
				var stack = new StackLayout
				{
					StyleId = "stack",
					Padding = new Thickness(20, 10, 5, 5),
					BackgroundColor = Color.White,
					Orientation = StackOrientation.Horizontal
				};

				// With column generation off, only the five columns added below appear, and Star
				// sizing splits the width evenly among them.
				var dataGrid = new SfDataGrid
				{
					StyleId = "dataGrid",
					AutoGenerateColumns = false,
					ColumnSizer = ColumnSizer.Star
				};
				dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
				dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
				dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Product Name", MappingName = "ProductName" });
				dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Warehouse Name", MappingName = "WarehouseName" });
				dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Batch Number", MappingName = "BatchNumber" });
				dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Serial Number", MappingName = "SerialNumber" });
				// The Quantity column displays the Message property.
				dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Quantity", MappingName = "Message" });
				stack.Children.Add(dataGrid);

				var label = new Label
				{
					BackgroundColor = Color.White,
					FontSize = 16,
					TextColor = Color.Gray
				};
				label.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
				label.SetBinding(Label.TextProperty, "ConfirmationPopupContent");
				stack.Children.Add(label);

				return stack;
			});
		}
	}
}
