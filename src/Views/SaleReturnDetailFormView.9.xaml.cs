/*
 * Builds, in code, a list item view for sale taxes: an outer padded grid holds a frame, the frame
 * holds a reddish grid, and that grid centers a delete icon. A tap anywhere on the reddish grid
 * runs a command found through the tax list view, so the page's list view must already exist
 * before this runs.
 */
using SQLite;
using LorroTix.Interface;
using LorroTix.Models;
using LorroTix.Parameters;
using LorroTix.Resx;
using LorroTix.Utility;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnDetailFormView : ContentPage
    {
        /// <summary>
        /// Builds the item layout of the sale tax list, a tile that deletes the tax when tapped.
        /// </summary>
        public object LoadDataTemplate()
        {
            // Each call creates a fresh view tree, so no view instance is shared between list
            // items.
            Grid parentTemplate = new Grid()
            {
                Margin = 1,
                Padding = 2
            };
            // The shadow is turned on only for Android and UWP; every other platform gets a flat
            // frame.
            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1, 10, 1, 1),
                Padding = 1,
                CornerRadius = 2,
                HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                OutlineColor = Color.White
            };

            Grid grid = new Grid()
            {
                Padding = 10,
                BackgroundColor = Color.FromRgba(220, 89, 95, 255),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            TapGestureRecognizer tapDelete = new TapGestureRecognizer();
            // The binding is sourced from the list view, so the command is read from the list
            // view's own binding context rather than from the item's data.
            tapDelete.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SaleTaxDeleteCommand", source: this.saleTaxesListView));
            // The path "." binds to the source object itself, so the list view is what gets passed
            // as the command parameter.
            tapDelete.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: this.saleTaxesListView));
            grid.GestureRecognizers.Add(tapDelete);

            Image deleteImage = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                Source = "Delete.png",
                WidthRequest = 28
            };
            Grid.SetRow(deleteImage, 0);
            Grid.SetColumn(deleteImage, 0);

            // Wrapping the image in a centered grid keeps the fill-sized red grid from stretching
            // the 28×28 icon.
            Grid deleteGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    deleteImage
                }
            };
            grid.Children.Add(deleteGrid);
            frame.Content = grid;
            parentTemplate.Children.Add(frame);

            return parentTemplate;

        }
    }
}
