/*
 * Builds the list-cell template that shows custom fields as name/value label pairs inside a framed
 * card. CreateCustomFieldTemplate returns a DataTemplate whose factory binds two labels to each
 * item's CustomFieldName and Value. Both labels get their style from GetResourceStyle, which
 * checks page resources before application resources, so a page-level style with the same key
 * wins.
 */
using LorroTix.Extensions;
using LorroTix.Helpers;
using LorroTix.Models.DbModel;
using LorroTix.ViewModels;
using SQLite;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EndpointType = LorroTix.Models.EndpointType;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductFormView : ContentPage
    {
        private Color _defaultBorderColor;
        private List<ProductSearchItemField> _productSearchItemList;
        private ProductListViewModel _viewmodel;

        private DataTemplate CreateCustomFieldTemplate()
        {
            // The factory runs once for each cell it creates, so no view is shared between rows,
            // and bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Style = GetResourceStyle("HeadingLableFont"),
                    TextColor = Color.Black
                };
                nameLabel.SetBinding(Label.TextProperty, "CustomFieldName");

                var valueLabel = new Label
                {
                    Style = GetResourceStyle("HeadingLableFont"),
                    TextColor = Color.Black
                };
                valueLabel.SetBinding(Label.TextProperty, "Value");

                var fieldLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                fieldLayout.Children.Add(nameLabel);
                fieldLayout.Children.Add(valueLabel);

                var contentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // These attached row and column values only take effect because contentLayout is
                // placed in innerGrid, at cell 0,0.
                Grid.SetRow(contentLayout, 0);
                Grid.SetColumn(contentLayout, 0);
                contentLayout.Children.Add(fieldLayout);

                var innerGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(innerGrid, 0);
                Grid.SetColumn(innerGrid, 0);
                innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                innerGrid.Children.Add(contentLayout);

                var columnsGrid = new Grid
                {
                    RowSpacing = 0
                };
                // There are two equal star columns, but only column 0 is filled, so the field
                // content takes the left half of the card and the right half stays empty.
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                columnsGrid.Children.Add(innerGrid);

                var grid = new Grid
                {
                    StyleId = "grid",
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(columnsGrid);

                // The white border and 1-unit padding make a thin card, and a shadow is drawn only
                // on Android and UWP.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = grid
                };

                // The light grey background shows through the 2-unit padding as a gap around each
                // card.
                var outerGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = new Color(0.9411764740943909, 0.9411764740943909, 0.9411764740943909, 1d)
                };
                outerGrid.Children.Add(frame);

                return new ViewCell { View = outerGrid };
            });
        }

        private Style GetResourceStyle(string key)
        {
            // The out variable declared here is reused by the application lookup below.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                // If the key exists but holds something other than a Style, this returns null and
                // never falls through to the application resources.
                return value as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }

            // With a null Style the label keeps its default look, and the TextColor set in the
            // template still applies.
            return null;
        }
    }
}
