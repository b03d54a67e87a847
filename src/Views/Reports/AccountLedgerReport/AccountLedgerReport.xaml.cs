/*
 * Sets up a report page whose data grid gets alternating row styling and a custom style, then adds
 * platform-specific toolbar items whose commands are bound to properties on NameEntry. On Android
 * the items' visibility is bound as well. Two helpers build views: a bold filter header, and a
 * data template that shows each item's Name in a horizontal row.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views.Reports.AccountLedgerReport
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountLedgerReport : ContentPage
	{
		public AccountLedgerReport()
		{
            InitializeComponent();
            // With AlternationCount set to 2, the grid alternates row styling between every other
            // row.
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new CustomStyles();

            var item1= new Controls.BindableToolbarItem();
            var item2 = new Controls.BindableToolbarItem();
            var item3 = new Controls.BindableToolbarItem();
            // Only iOS and Android get toolbar items; on any other platform the switch adds none.
            // All three items are created regardless, but each is used on one platform only.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Giving NameEntry as the binding source makes the path resolve against that
                    // object rather than the page's BindingContext.
                    item1.SetBinding(MenuItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
                    item1.IsVisible = true;
                    item1.IconImageSource = "toolbar.png";
                    item1.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(item1);
                    break;
                case Device.Android:
                    item2.SetBinding(MenuItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
                    // Both Android items bind IsVisible to the same ShowCopyPrintButton property,
                    // so they show and hide together.
                    item2.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                    item2.Order = ToolbarItemOrder.Secondary;
                    item2.Text = "Download PDF";
                    ToolbarItems.Add(item2);
                    item3.SetBinding(MenuItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
                    item3.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                    item3.Order = ToolbarItemOrder.Secondary;
                    item3.Text = "Send";
                    ToolbarItems.Add(item3);
                    break;
            }

        }
        public object NameEntry { get; }

		/// <summary>
		/// Header of the filter popup: a bold "Filter" title.
		/// </summary>
		private View LoadFilterHeader()
		{
			var headerLayout = new StackLayout { Padding = new Thickness(10, 10, 0, 0) };
			headerLayout.Children.Add(new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
				Text = "Filter",
				VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
			});
			return headerLayout;
		}

		static DataTemplate CreateNameItemTemplate()
		{
			// The factory lambda runs for each templated item, so each one gets its own label and
			// layout instead of sharing one instance.
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				// The "Name" path is resolved against each item's own BindingContext.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var itemLayout = new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal
				};
				itemLayout.Children.Add(nameLabel);

				return itemLayout;
			});
		}
    }
}
