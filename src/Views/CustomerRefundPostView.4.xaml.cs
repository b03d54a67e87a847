/*
 * Builds the customer refund posting page and a template for a delete cell. The constructor loads
 * the XAML and, when the binding context's type is named CustomerRefundPostViewModel, gives that
 * view model a reference to this page. If the type differs, it logs instead. Any exception raised
 * during construction is logged, not rethrown. CreateDeleteTemplate builds a red, padded delete
 * button whose tap runs the DeleteCommand from the list view's binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Models;
using LorroTix.ViewModels;
using LorroTix.ViewModels.CustomerRefund;
using LorroTix.Extensions;
using LorroTix.Models.Server.Zimple;
using LorroTix.Extensions.MediaPlugin;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\CustomerRefund\\CustomerRefundPostView.xaml")]
    public partial class CustomerRefundPostView : ContentPage
    {
        public CustomerRefundPostView()
        {
            try
            {
                Zimple.Log("CustomerRefundPostView", ".CTOR");
                InitializeComponent();

                // The check compares only the simple type name. A null BindingContext throws at
                // this point, and the catch below logs that exception, so construction still
                // completes.
                if (this.BindingContext.GetType().Name == "CustomerRefundPostViewModel")
                {
                    var viewModel = (CustomerRefundPostViewModel)this.BindingContext;
                    viewModel.SetPage(this);
                }
                else
                {
                    Zimple.Log("CustomerRefundPostView", this.BindingContext.GetType().Name + " is not CustomerRefundPostViewModel.");
                }
            }
            catch (Exception ex)
            {
                Zimple.Exception("CustomerRefundPostView", "CTOR", ex);
            }
        }

        private DataTemplate CreateDeleteTemplate()
        {
            // The factory runs once for each realised cell, so every cell gets its own element
            // tree and tap recognizer.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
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
                // Both bindings use listView as their source, so the command is resolved from the
                // page-level binding context, not the row item. The "." parameter therefore passes
                // the ListView itself, not the tapped item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = deleteGrid
                };
                // This binding has no source, so it reads IsEnabled from each row's item and
                // updates the frame one way.
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

                var container = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                container.Children.Add(frame);
                return container;
            });
        }
    }
}
