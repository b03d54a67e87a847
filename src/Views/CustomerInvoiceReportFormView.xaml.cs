/*
 * Sets up an invoice report page with an alternately striped data grid and a toolbar that depends
 * on the platform. Toolbar commands, and on Android their visibility, are bound to the NameEntry
 * property, not the page's binding context. Platforms other than iOS and Android get no toolbar
 * items.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using Syncfusion.SfDataGrid.XForms;


namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerInvoiceReportFormView : ContentPage
    {
        public CustomerInvoiceReportFormView()
        {
			// Must run first so that the dataGrid declared in XAML exists before the lines below
			// set its properties.
			InitializeComponent();
            // The striped lines look better when visible count = 2. 
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new CustomsStyles();
			
			BindableToolbarItem PDFToolbar = new BindableToolbarItem();
			BindableToolbarItem SendToolbar = new BindableToolbarItem();
			BindableToolbarItem CopyPrintToolbar = new BindableToolbarItem();
			
			switch ( Device.RuntimePlatform )
			{
				case Device.iOS:
				{
					// On iOS a single primary icon item opens an action sheet through the bound
					// command.
					CopyPrintToolbar.SetBinding(BindableToolbarItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
					CopyPrintToolbar.IsVisible = true;
					CopyPrintToolbar.IconImageSource = "toolbar.png";
					CopyPrintToolbar.Order = ToolbarItemOrder.Primary;
					ToolbarItems.Add(CopyPrintToolbar);
					break;
				}
				case Device.Android:
				{
					// Both Android items go in the secondary menu and share ShowCopyPrintButton,
					// so they appear or hide together.
					PDFToolbar.SetBinding(BindableToolbarItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
					PDFToolbar.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
					PDFToolbar.Order = ToolbarItemOrder.Secondary;
					PDFToolbar.Text = "Download PDF";
					ToolbarItems.Add(PDFToolbar);
					SendToolbar.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
					SendToolbar.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
					SendToolbar.Order = ToolbarItemOrder.Secondary;
					SendToolbar.Text = "Send";
					ToolbarItems.Add(SendToolbar);
					break;
				}
			}
        }

        /// <summary>
        /// Every toolbar binding above uses this as its source.
        /// </summary>
        public object NameEntry { get; }
    }
}
