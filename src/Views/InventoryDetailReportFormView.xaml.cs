/*
 * Sets up an inventory detail report page by styling its data grid and adding toolbar items for
 * the current platform, with commands and visibility bound to paths on NameEntry. iOS gets one
 * icon button that runs an action sheet command. Android gets separate PDF and Send entries in the
 * overflow menu. Other platforms get no toolbar items.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Controls;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InventoryDetailReportFormView : ContentPage
	{
		public object NameEntry { get; }

		public InventoryDetailReportFormView()
		{
			InitializeComponent();
			// A count of 2 makes the row style alternate on every other row.
			this.dataGrid.AlternationCount = 2;
			this.dataGrid.GridStyle = new GridStyle();
			BindableToolbarItem btnDisplayActionSheet = new BindableToolbarItem();
			BindableToolbarItem btnPdf = new BindableToolbarItem();
			BindableToolbarItem btnSend = new BindableToolbarItem();
			// All three items are built up front, but only the ones for the current platform are
			// added.
			switch ( Device.RuntimePlatform )
			{
				case "iOS":
					btnDisplayActionSheet.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "DisplayActionSheetCommand" });
					btnDisplayActionSheet.IsVisible = true;
					btnDisplayActionSheet.IconImageSource = "toolbar.png";
					btnDisplayActionSheet.Order = ToolbarItemOrder.Primary;
					ToolbarItems.Add(btnDisplayActionSheet);
					break;
				
				case "Android":
					btnPdf.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "PDFCommand" });
					// Both Android items bind visibility to the same ShowCopyPrintButton path, so
					// they show or hide together.
					btnPdf.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" });
					btnSend.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "SendCommand" });
					btnSend.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" });
					btnPdf.Order = ToolbarItemOrder.Secondary;
					btnSend.Order = ToolbarItemOrder.Secondary;
					btnPdf.Text = "Download PDF";
					btnSend.Text = "Send";
					ToolbarItems.Add(btnPdf);
					ToolbarItems.Add(btnSend);
					break;
			}
		}
	}
}
