using System.Collections.Generic;
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Models;

namespace LorroTix.Views
{
    public partial class CustomerPaymentPostView : ContentPage
    {
        public CustomerPaymentPostView()
        {
            InitializeComponent();

            // Without these comparers the date columns would use the grid's default ordering
            // instead of DateComparer.
            PaymentAppliedGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "DUE_DATE",
                Comparer = new DateComparer()
            });
            PaymentAppliedGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "INVOICE_DATE",
                Comparer = new DateComparer()
            });
            CreditsGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "DUE_DATE",
                Comparer = new DateComparer()
            });
            CreditsGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "INVOICE_DATE",
                Comparer = new DateComparer()
            });

            // The Count checks keep RemoveAt from throwing when the toolbar has too few items;
            // other platforms keep every item.
            if ( this.ToolbarItems.Count > 0 && Device.RuntimePlatform == Device.Android )
                this.ToolbarItems.RemoveAt(0);
            else if ( this.ToolbarItems.Count > 1 && Device.RuntimePlatform == Device.iOS )
                this.ToolbarItems.RemoveAt(1);
        }

        /// <summary>
        /// Assigns DateComparer to whichever column raises the event, without checking its name.
        /// </summary>
        void SfDataGrid_SortComparers(object sender, Syncfusion.SfDataGrid.XForms.SortComparersEventArgs e)
        {
            e.Comparer = new DateComparer();
        }

        DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs once per template use, so each swiped row gets its own views and
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = "Delete.png"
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
                // The command comes from the list view's BindingContext, not from the swiped row's
                // own context.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." with the list view as source passes the list view itself to the
                // command, not the row's item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                var frame = new Frame
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    OutlineColor = Color.White,
                    Content = deleteGrid
                };
                // Other platforms keep the Frame's default shadow.
                switch ( Device.RuntimePlatform )
                {
                    case Device.Android:
                    case Device.UWP:
                        frame.HasShadow = true;
                        break;
                    case Device.iOS:
                    case Device.macOS:
                        frame.HasShadow = false;
                        break;
                }
                // Having no source, this binds to the row's context, so the row's IsEnabled gates
                // the delete frame.
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };
                grid.Children.Add(frame);
                return grid;
            });
        }
    }
}
