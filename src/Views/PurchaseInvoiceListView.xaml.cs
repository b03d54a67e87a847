using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseInvoiceListView : ContentPage
	{
		public PurchaseInvoiceListView ()
		{
			InitializeComponent ();

			// Must follow InitializeComponent, which creates listView. "Date" must match the item
			// property name exactly; descending puts the newest invoices first.
			listView.DataSource.SortDescriptors.Add(
                new SortDescriptor
                {
                    PropertyName = "Date",
                    Direction = ListSortDirection.Descending
                });
		}
	}
}
