/*
 * Builds a Xamarin.Forms page for a due-invoice report, styling its data grid and adding
 * platform-specific toolbar items in the constructor. Each toolbar item gets its command, and on
 * Android its visibility, through bindings whose source is the NameEntry property. Their actions
 * therefore run through commands looked up on that object by path name.
 */
using Autofac;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Services;
using LorroTix.Controls;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using System.Dynamic;
using System.Xml.XPath;
using System.IO;
using System.Net.Http;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DueInvoiceReportFormView : ContentPage
	{
		private DueInvoiceReportFormView DueInvoiceReportForm;
		private SfButton fullScreenPopupButton;
		private SfDataGrid dataGrid;
		private SfDataPager dataPager;
		private SfPopupLayout FullScreenDialog;
	
		
		public object NameEntry { get; }
		public DueInvoiceReportFormView()
		{
			InitializeComponent();
			// With AlternationCount set to 2, rows alternate between two styles, so every second
			// row takes the alternate look.
			this.dataGrid.AlternationCount = 2;
			this.dataGrid.GridStyle = new GridsStyle();
			BindableToolbarItem tbiToolbar = new BindableToolbarItem();
			// Only iOS and Android get toolbar items; on any other platform no case matches and no
			// items are added.
			switch ( Device.RuntimePlatform )
			{
				case Device.iOS:
				{
					// iOS gets a single primary icon item, whose command comes from the
					// DisplayActionSheetCommand path on NameEntry.
					tbiToolbar.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
					tbiToolbar.IsVisible = true;
					tbiToolbar.IconImageSource = "toolbar.png";
					tbiToolbar.Order = ToolbarItemOrder.Primary;
					this.ToolbarItems.Add(tbiToolbar);
					break;
				}
				case Device.Android:
				{
					BindableToolbarItem tbiDownload = new BindableToolbarItem();
					tbiDownload.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
					// Visibility follows ShowCopyPrintButton, the same flag bound for the Send
					// item, so both secondary items show or hide together.
					tbiDownload.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					tbiDownload.Order = ToolbarItemOrder.Secondary;
					tbiDownload.Text  = "Download PDF";
					this.ToolbarItems.Add(tbiDownload);

					BindableToolbarItem tbiSend = new BindableToolbarItem();
					tbiSend.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
					tbiSend.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					tbiSend.Order = ToolbarItemOrder.Secondary;
					tbiSend.Text  = "Send";
					this.ToolbarItems.Add(tbiSend);
					break;
				}
			}
		}
	}
}
