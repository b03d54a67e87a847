/*
 * Sets up a refund report page: after the XAML loads, it styles the data grid and adds toolbar
 * items that differ by platform. Each toolbar item gets its command and, on Android, its
 * visibility through bindings by path name. A static helper builds a template for a bold "Filter"
 * header.
 */
using System.Net.Http;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;
using SQLite;
using Xamarin.Essentials;
using Plugin.Settings;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.DataSource;
using LorroTix.Controls;

namespace LorroTix.Views.Reports.CustomerRefundReport
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerRefundReport : ContentPage
	{
		public object NameEntry { get; }

		public CustomerRefundReport ()
		{
			// This must run first, because dataGrid is created from the XAML here and would still
			// be null before this call.
			InitializeComponent ();

			// With a count of 2, rows alternate between two styles, so every other row looks
			// different.
			dataGrid.AlternationCount = 2;
			dataGrid.GridStyle = new GridStyle();

			BindableToolbarItem actionButton      = new BindableToolbarItem();
			// Only iOS and Android have cases, so on any other platform no toolbar items are
			// added.
			switch ( Device.RuntimePlatform )
			{
				case Device.iOS:
				{
					// iOS gets a single icon button whose bound command is meant to open an action
					// sheet.
					actionButton.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "DisplayActionSheetCommand" }); 
					actionButton.IsVisible  = true;
					actionButton.IconImageSource = "toolbar.png";
					actionButton.Order = ToolbarItemOrder.Primary;
					this.ToolbarItems.Add(actionButton);
					break;
				}
				case Device.Android:
				{
					// Android puts both actions in the overflow menu (secondary order) as text
					// items.
					BindableToolbarItem tbiPDF  = new BindableToolbarItem();
					tbiPDF.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "PDFCommand" }); 
					tbiPDF.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" }); 
					tbiPDF.Order = ToolbarItemOrder.Secondary;
					tbiPDF.Text  = "Download PDF";
					this.ToolbarItems.Add(tbiPDF);

					BindableToolbarItem tbiSend = new BindableToolbarItem();
					tbiSend.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "SendCommand" }); 
					// This item binds IsVisible to the same ShowCopyPrintButton path as the PDF
					// item, so the two show and hide together.
					tbiSend.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" }); 
					tbiSend.Order = ToolbarItemOrder.Secondary;
					tbiSend.Text  = "Send";
					this.ToolbarItems.Add(tbiSend);
					break;
				}
			}
		}

		private static DataTemplate CreateFilterHeaderTemplate()
		{
			// The lambda runs each time the template is used, so every header gets its own new
			// layout and label.
			return new DataTemplate(() =>
			{
				var headerLayout = new StackLayout
				{
					Padding = new Thickness(10, 10, 0, 0)
				};
				headerLayout.Children.Add(new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					HorizontalTextAlignment = TextAlignment.Start,
					Text = "Filter",
					VerticalTextAlignment = TextAlignment.Center
				});
				return headerLayout;
			});
		}
	}
}
