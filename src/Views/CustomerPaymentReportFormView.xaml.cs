/*
 * Builds a report page whose data grid alternates row styling and whose toolbar differs by
 * platform. On iOS one icon item is added, with its command bound to DisplayActionSheetCommand on
 * NameEntry. On Android two overflow items, "Download PDF" and "Send", bind to PDFCommand and
 * SendCommand, and their visibility follows ShowCopyPrintButton on that same object. Other
 * platforms get no toolbar items.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using LorroTix.Models;
namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerPaymentReportFormView : ContentPage
	{
		private CustomerPaymentReportFormView CustomerPaymentReportForm;
		private SfButton fullScreenPopupButton;
		private SfDataGrid dataGrid;
		private SfDataPager dataPager;
		private SfPopupLayout FullScreenDialog;

		public CustomerPaymentReportFormView()
		{
			// Runs first so the XAML-defined content exists before the grid and toolbar are set
			// up.
			InitializeComponent();

			// A count of 2 makes every other row use the alternate style.
			dataGrid.AlternationCount = 2;
			dataGrid.GridStyle = new GridStyle();

			var BindableToolbarItem_Phone = new BindableToolbarItem();
			var BindableToolbarItem_download = new BindableToolbarItem();
			var BindableToolbarItem_Send = new BindableToolbarItem();
			// Any platform other than iOS or Android matches no case, so no toolbar item is added.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					BindableToolbarItem_Phone.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "DisplayActionSheetCommand" });
					BindableToolbarItem_Phone.IsVisible = true;
					BindableToolbarItem_Phone.IconImageSource = "toolbar.png";
					BindableToolbarItem_Phone.Order = ToolbarItemOrder.Primary;
					ToolbarItems.Add(BindableToolbarItem_Phone);
					break;
				case Device.Android:
					BindableToolbarItem_download.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "PDFCommand" });
					BindableToolbarItem_download.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" });
					// Secondary order places the item in the overflow menu rather than on the bar.
					BindableToolbarItem_download.Order = ToolbarItemOrder.Secondary;
					BindableToolbarItem_download.Text = "Download PDF";
					ToolbarItems.Add(BindableToolbarItem_download);
					BindableToolbarItem_Send.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "SendCommand" });
					BindableToolbarItem_Send.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" });
					BindableToolbarItem_Send.Order = ToolbarItemOrder.Secondary;
					BindableToolbarItem_Send.Text = "Send";
					ToolbarItems.Add(BindableToolbarItem_Send);
					break;
			}
		}
		/// <summary>
		/// Used as the explicit binding Source for every toolbar item, so the bindings do not
		/// depend on the page's BindingContext.
		/// </summary>
		public Object NameEntry { get; }
	}
}
