using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleQuotationListView : ContentPage
	{
		public SaleQuotationListView()
		{
			// Runs first, since it creates listView.
			InitializeComponent();
			// A swiped row shows the delete of the DeleteSwipe piece, run on the row SwipeCommand kept.
			listView.RightSwipeTemplate = new DataTemplate(CreateDeleteSwipeView);
			// Each row is the card of the RowCell piece: customer, dates, number, amount and status.
			listView.ItemTemplate = new DataTemplate(LoadDataTemplate);
			// Newest first; "Date" must name a property on the bound items.
			listView.DataSource.SortDescriptors.Add(new SortDescriptor
			{
				PropertyName = "Date",
				Direction = ListSortDirection.Descending
			});
		}
	}
}
