/*
 * Supplies a data template whose factory builds a bold, medium-sized "Filter " label inside a
 * padded stack layout.
 */
using Xamarin.Forms;
using LorroTix.ViewModels.Base;

namespace LorroTix.Views
{
	public partial class ExpenseDetailReportFormView : ContentPage
	{
		// Header shown above the filter options in the full-screen popup.
		private static DataTemplate CreateFilterHeaderTemplate ()
		{
			// The lambda runs on each instantiation of the template, so every header gets its own
			// label.
			return new DataTemplate ( () =>
			{
				var filterLabel = new Label
				{
					Text = "Filter ",
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Start,
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize ( NamedSize.Medium, typeof ( Label ) )
				};

				// Padding is applied only on the left and top.
				return new StackLayout
				{
					Padding = new Thickness ( 10, 10, 0, 0 ),
					Children = { filterLabel }
				};
			} );
		}
	}
}
