/*
 * Builds a data template for a delete tile, where each instance is a grid holding a white-outlined
 * frame around a red tile with a centered delete image. Tapping the tile runs DeleteCommand from
 * the binding context of listView.
 */
using NorveLor;
using Xamarin.Forms;
using LorroTix.ViewModels;
using ListCollection = System.Collections.Generic;
using LorroTix.Util;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlFilePath("Views\\PurchaseOrder\\PurchaseOrderDetailFormView.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderDetailFormView : ContentPage
    {
        /// <summary>
        /// The factory lambda runs for every view the template creates, so each one gets its own
        /// view tree and tap recognizer.
        /// </summary>
        private DataTemplate CreateDeleteSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var mainGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                // The shadow is on only for Android and UWP; other platforms get a flat frame.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP
                };
                frame.SetValue(Frame.OutlineColorProperty, Color.White);

                var wrapper = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 2),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The command resolves through listView's BindingContext, so it comes from the
                // page's context rather than from the cell's item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." with source listView makes the parameter the listView itself, not the
                // tapped item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                wrapper.GestureRecognizers.Add(tapGestureRecognizer);

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    Source = "Delete.png"
                };
                // Row and column zero place the image in the single cell of imageGrid.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                // The views nest as image, imageGrid, red wrapper, frame, then mainGrid, whose
                // margin and padding surround the frame.
                imageGrid.Children.Add(deleteImage);
                wrapper.Children.Add(imageGrid);
                frame.Content = wrapper;
                mainGrid.Children.Add(frame);
                return mainGrid;
            });
        }
    }
}
