/*
 * Builds two tappable views, each a colored Grid filling its space with a centered 28-unit icon.
 * Both route taps to a command on saleTaxesListView's BindingContext and pass the list view itself
 * as the parameter. One shows a bound sort icon and the other a fixed delete image.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class ProductFormView
    {
        #region Sale Taxes DataTemplates

        private object LoadDataTemplate()
        {
            Grid grid = new Grid()
            {
                BackgroundColor = Color.FromHex("#009ed8"),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command is read through saleTaxesListView's BindingContext, not the view's own,
            // so a tap reaches SaleTaxSortCommand there. If that property is absent, the command
            // stays unset and taps do nothing.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = saleTaxesListView, Path = "BindingContext.SaleTaxSortCommand" });
            // Path "." passes saleTaxesListView itself as the parameter, not a list item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = saleTaxesListView, Path = "." });
            grid.GestureRecognizers.Add(tapGestureRecognizer);
            Grid child_grid = new Grid() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

            Image image = new Image()
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28,
            };
            // Row and column 0 put the image in child_grid's only cell, and child_grid is centered
            // within the filled outer grid.
            image.SetValue(Grid.RowProperty, 0);
            image.SetValue(Grid.ColumnProperty, 0);
            // SortIcon resolves against the inherited BindingContext, unlike the command bindings,
            // which name an explicit Source.
            image.SetBinding(Image.SourceProperty, "SortIcon");
            child_grid.Children.Add(image);
            grid.Children.Add(child_grid);

            return grid;
        }

        private object LoadDeleteDataTemplate()
        {
            Grid grid = new Grid()
            {
                BackgroundColor = Color.FromHex("#dc595f"),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Same routing as the sort view, but to SaleTaxDeleteCommand.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = saleTaxesListView, Path = "BindingContext.SaleTaxDeleteCommand" });
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = saleTaxesListView, Path = "." });
            grid.GestureRecognizers.Add(tapGestureRecognizer);
            Grid child_grid = new Grid() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

            Image image = new Image()
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28,
                Source = "Delete.png"
            };
            image.SetValue(Grid.RowProperty, 0);
            image.SetValue(Grid.ColumnProperty, 0);
            child_grid.Children.Add(image);
            grid.Children.Add(child_grid);

            return grid;
        }
        #endregion
    }
}
