/*
 * Builds the swipe template for the page's list view: a red, framed area with a centered delete
 * icon whose tap runs the DeleteCommand of the list view's binding context. The template depends
 * on the listView field, and Frame shadows are turned off on iOS and macOS only.
 */
using Acr.UserDialogs;
using LorroTix.Services;
using LorroTix.Services.HttpClient;
using LorroTix.ViewModels;
using LorroTix.ViewModels.PurchaseInvoice;
using LorroTix.Helpers;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Models.CampanhasAtendimentoCliente;
using LorroTix.Models.AccountPosition;
using LorroTix.Models.AccountStatus;
using LorroTix.Models.CaseNote;
using LorroTix.Models.CurrencyFactor;
using LorroTix.Models.Order;
using LorroTix.Models.OrderCoupon;
using LorroTix.Models.Payment;
using LorroTix.Models.Product;
using LorroTix.Models.PurchaseInvoice;
using LorroTix.Models.Revenue;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.ListView.XForms;

namespace LorroTix.Views
{
	public partial class PurchaseInvoiceDetailFormView : ContentPage 
	{
		private DataTemplate CreateDeleteSwipeTemplate()
		{
			// The factory runs once per swipe view created, so each one gets its own image,
			// gesture recognizer and grids.
			return new DataTemplate(() =>
			{
				var deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					Source = ImageSource.FromFile("Delete.png")
				};
				Grid.SetRow(deleteImage, 0);
				Grid.SetColumn(deleteImage, 0);

				var imageGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				imageGrid.Children.Add(deleteImage);

				var deleteTap = new TapGestureRecognizer();
				// Using listView as the source makes the command resolve from the list view's
				// BindingContext rather than the swiped item's, so that context must expose
				// DeleteCommand.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				// The "." path with listView as source passes the list view object itself as the
				// command parameter.
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

				var deleteGrid = new Grid
				{
					Padding = new Thickness(2, 2, 2, 2),
					BackgroundColor = Color.FromHex("#DC595F"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				deleteGrid.GestureRecognizers.Add(deleteTap);
				deleteGrid.Children.Add(imageGrid);

				bool hasShadow;
				// Any platform other than iOS or macOS, such as Android, gets a shadow.
				switch (Device.RuntimePlatform)
				{
					case Device.iOS:
					case Device.macOS:
						hasShadow = false;
						break;
					default:
						hasShadow = true;
						break;
				}

				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					CornerRadius = 2f,
					HasShadow = hasShadow,
					OutlineColor = Color.White,
					Content = deleteGrid
				};

				// The outer margin and padding keep a small gap between the framed red area and
				// the swipe bounds.
				var rootGrid = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};
				rootGrid.Children.Add(frame);

				return rootGrid;
			});
		}
	}
}
