/*
 * Gives each row of the purchase taxes list a sort panel that appears on a left swipe and a delete
 * panel that appears on a right swipe. Each panel is a coloured grid with a centred 28×28 image
 * and a tap recogniser. The recogniser runs a command looked up on the list view's binding
 * context, so the page's view model must expose PurchaseTaxSortCommand and
 * PurchaseTaxDeleteCommand.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

#pragma warning disable CA1006,CA1822,CA1031,RCS1213,RCS1090
namespace LorroTix.Views
{
    public partial class ProductFormView : ContentPage
    {
        /// <summary>
        /// The purchase taxes list's swipe cells, as the sale taxes list has them: sort to the
        /// left, delete to the right. The template factories read purchaseTaxesListView, so the
        /// XAML must be loaded first or that field is still null.
        /// </summary>
        private void LoadPurchaseTaxSwipeTemplates()
        {
            // purchase taxes listview delete/sort command
            purchaseTaxesListView.LeftSwipeTemplate = new DataTemplate(() =>
            {
                #region Grid
                var tapGestureRecognizerContent = new TapGestureRecognizer();
                // The binding's source is the list view, not the swiped row, so the path resolves
                // against the list view's binding context.
                tapGestureRecognizerContent.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PurchaseTaxSortCommand", source: purchaseTaxesListView));
                // With path "." and the list view as source, the command receives the list view
                // object itself, not the swiped item, as its parameter.
                tapGestureRecognizerContent.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: purchaseTaxesListView));

                // Fill on both axes makes the colour cover the whole swipe area and makes the
                // entire area tappable through the recogniser added below.
                var grid = new Grid()
                {
                    BackgroundColor = Color.FromRgb(0, 158, 218),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                grid.GestureRecognizers.Add(tapGestureRecognizerContent);

                var gridImage = new Image()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28
                };
                Grid.SetRow(gridImage, 0);
                Grid.SetColumn(gridImage, 0);

                // This binding has no explicit source, so "SortIcon" is read from the swipe view's
                // own binding context, unlike the command bindings above.
                gridImage.SetBinding(Image.SourceProperty, "SortIcon");

                // The inner grid only centres the image inside the full-size coloured grid.
                var dragGrid = new Grid()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                dragGrid.Children.Add(gridImage);
                grid.Children.Add(dragGrid);
                #endregion

                // The factory runs once for each swipe view it builds, so every swipe view gets
                // its own recogniser and bindings.
                return grid;
            });

            purchaseTaxesListView.RightSwipeTemplate = new DataTemplate(() =>
            {
                #region Grid
                var tapGestureRecognizerDelete = new TapGestureRecognizer();
                // This uses the same list-view-sourced pattern as the sort panel, so the delete
                // command also receives the list view rather than the row.
                tapGestureRecognizerDelete.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PurchaseTaxDeleteCommand", source: purchaseTaxesListView));
                tapGestureRecognizerDelete.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: purchaseTaxesListView));

                var deleteGrid = new Grid()
                {
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteGrid.GestureRecognizers.Add(tapGestureRecognizerDelete);

                var deleteGridImage = new Image()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = "Delete.png"
                };
                Grid.SetRow(deleteGridImage, 0);
                Grid.SetColumn(deleteGridImage, 0);

                var deleteDragGrid = new Grid()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                deleteDragGrid.Children.Add(deleteGridImage);
                deleteGrid.Children.Add(deleteDragGrid);
                #endregion

                return deleteGrid;
            });
        }
    }
}
