/*
 * Builds the sale quotation detail page from compiled XAML and, in code, the view shown when a
 * list row is swiped for deletion. A tap on that view's red panel runs the delete command held by
 * the list view's binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix.Services;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Models.Groupware;
using LorroTix.Controls;
using Autofac;
using Syncfusion.XForms.TextInputLayout;
using LorroTix.Resources.Localization;
using LorroTix.Services.Groupware;
using LorroTix.Services.Session;
using Xamarin.Essentials;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Core;
using LorroTix.Views.Cite;
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfDataGrid.XForms;
using Object = System.Object;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleQuotationDetailFormView : ContentPage
    {
        public SaleQuotationDetailFormView()
        {
            // Must run first, because it creates the XAML-named elements such as listView that the
            // swipe template binds against.
            InitializeComponent();
        }

        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs each time the list needs a swipe view, so every row gets its own
            // element tree and tap recognizer.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    Source = ImageSource.FromFile("Delete.png")
                };
                // Row 0, column 0 puts the image in the only cell of iconGrid.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                iconGrid.Children.Add(deleteImage);

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 2),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var deleteTap = new TapGestureRecognizer();
                // Taking listView as the source reaches the page-level DeleteCommand instead of
                // resolving the path against the row's own binding context.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." with source listView makes the command parameter the list view object
                // itself.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(".", source: listView));
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(iconGrid);

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = deleteGrid
                };

                // The margin and padding keep the frame inset from the edges of the swipe area.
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
