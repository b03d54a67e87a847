/*
 * Builds two data templates in code for the expense detail page: a row for auto-complete
 * suggestions and a header for the taxes popup. Each factory returns a DataTemplate whose lambda
 * creates a new StackLayout and Label every time the template is instantiated, so no view is
 * shared between rows or popups. The labels bind by property-name strings, so the binding context
 * must expose Name or TaxesPopupTitle.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using Refit;
using LorroTix.Constants;
using Syncfusion.XForms.ComboBox;
using LorroTix.ViewModels;
using LorroTix.Views;
using LorroTix.Helper;

namespace LorroTix.Views
{
    public partial class ExpenseDetailPostView : ContentPage
    {
        #region Templates
        // Item template for the auto-complete list: shows the bound Name in a horizontal row.
        private DataTemplate CreateNameItemTemplate()
        {
            // The lambda runs each time the control instantiates the template, not once per call
            // to this method.
            return new DataTemplate(() =>
            {
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                // The text starts 12 units from the left edge: 2 from the row padding plus 10 from
                // this margin.
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // "Name" resolves against each suggestion item's binding context, not the page's.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                stackLayout.Children.Add(nameLabel);
                return stackLayout;
            });
        }

        // Header template for the taxes popup: shows the bound popup title.
        private DataTemplate CreateTaxesPopupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Word wrap lets a long title span several lines instead of being cut off.
                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black
                };
                // The path is a plain string, so renaming TaxesPopupTitle without updating it
                // leaves the header text empty.
                titleLabel.SetBinding(Label.TextProperty, "TaxesPopupTitle");

                stackLayout.Children.Add(titleLabel);
                return stackLayout;
            });
        }
        #endregion
    }
}
