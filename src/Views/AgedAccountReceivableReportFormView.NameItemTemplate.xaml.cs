/*
 * Builds a DataTemplate whose cells show each item's Name as a single black 18-point label in a
 * vertically stacked layout.
 */
using Xamarin.Forms;
using LorroTix;
using LorroTix.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class AgedAccountReceivableReportFormView : ContentPage
    {
        private static DataTemplate CreateNameItemTemplate()
        {
            // The lambda runs each time content is created, giving every cell its own layout and
            // label.
            return new DataTemplate(() =>
            {
                var stackLayout = new StackLayout();
                stackLayout.Padding = new Thickness(2, 0, 0, 2);
                stackLayout.Orientation = StackOrientation.Vertical;

                var label = new Label();
                label.Margin = new Thickness(10, 0, 0, 0);
                label.FontSize = 18;
                // Name is resolved against each cell's BindingContext at runtime.
                label.SetBinding(Label.TextProperty, "Name");
                label.TextColor = Color.Black;
                label.VerticalOptions = LayoutOptions.Center;
                label.WidthRequest = 500;

                stackLayout.Children.Add(label);
                return stackLayout;
            });
        }
    }
}
