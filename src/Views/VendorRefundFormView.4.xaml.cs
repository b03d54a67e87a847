/*
 * Code-behind for a vendor refund form page. The constructor titles the page from a shared status
 * string. The click handlers get the page's view model by casting BindingContext to
 * VendorRefundFormViewModel, then open VendorRefundDetailView modally for the selected or current
 * Item, or pass the selected Item's ID to the view model's delete command. CreateSwipeTemplate
 * builds list swipe content whose taps invoke view model commands through the list view's binding
 * context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using Syncfusion.SfAutoComplete.XForms;
using Plugin.Connectivity;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Models;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Syncfusion.XForms.Buttons;
using static Syncfusion.SfDataGrid.XForms.SfDataGrid;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.ComboBox;



namespace LorroTix.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorRefundFormView : ContentPage
    {
        public VendorRefundFormView(  bool bAddItem )
        {
            InitializeComponent();

            // The title is only replaced when a status is set, otherwise the title from the XAML
            // stays. For example, status "New" gives "New " + the localized "Vendor Refund" term +
            // " FORM".
            if ( !string.IsNullOrEmpty( StringEnumConverter.currentStatus ) )
            {
                this.Title = StringEnumConverter.currentStatus + " " + L10n.Term("Vendor Refund") + " " + "FORM";
            }
        }

        /// <summary>
        /// Each item gets a framed red panel with a centered 28x28 delete icon. Because the
        /// template's binding context is the list item, the command bindings use the list view as
        /// their source to reach the page's view model.
        /// </summary>
        private DataTemplate CreateSwipeTemplate(Syncfusion.ListView.XForms.SfListView listView)
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };
                // Two-way binding lets the item's IsEnabled value and the frame's enabled state
                // follow each other.
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                var content = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var detailTap = new TapGestureRecognizer();
                detailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.VendorRefundDetailCommand", source: listView));
                // "." binds the parameter to the tapped item itself, so the detail command
                // receives the whole item.
                detailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                content.GestureRecognizers.Add(detailTap);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // With the list view as source, "." passes the list view rather than the item, so
                // the delete command gets the list view as its parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                content.GestureRecognizers.Add(deleteTap);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = "Delete.png"
                };
                // Row 0 and column 0 place the icon in the single cell of iconGrid.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                iconGrid.Children.Add(deleteImage);
                content.Children.Add(iconGrid);
                frame.Content = content;
                grid.Children.Add(frame);

                return grid;
            });
        }

        async void Offline_Next_Clicked(object sender, EventArgs e)
        {
            try
            {
                var context = this.BindingContext as VendorRefundFormViewModel;
                if (context != null)
                {
                    // The record is looked up again in the item store by the view model's
                    // Vendor_Refund ID, and navigation only happens when the store returns a
                    // matching Item.
                    Item current = await ItemDataStore.GetItemAsync(context.Vendor_Refund.ID) as Item;
 
                    if (current != null)
                    {
                        var yourPage = new VendorRefundDetailView(current.ID, StringEnumConverter.vendor_REFUND);
                        await this.Navigation.PushModalAsync(yourPage);
                    }
                }
                    

            }
            catch (Exception ex)
            {
                // A failed lookup or navigation shows its message in an alert instead of leaving
                // the async void handler unhandled.
                await DisplayAlert("Error!", ex.Message, "OK");
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Wrapping the list page in a NavigationPage gives the modal page its own navigation
            // stack. The push is not awaited, so the handler returns at once.
            Navigation.PushModalAsync(new NavigationPage(new VendorRefundView()));
        }

        private void VendorRefundDetailCommand_Clicked(object sender, EventArgs e)
         {
             var listView = this.FindByName < Syncfusion.ListView.XForms.SfListView > ("listView");
 
             var context = this.BindingContext as VendorRefundFormViewModel;
             // The pattern match skips navigation when nothing is selected or the selection is not
             // an Item, and it also requires the view model cast to succeed.
             if (context != null && listView?.SelectedItem is Item selectedItem)
             {
 
                 var yourPage = new VendorRefundDetailView(selectedItem.ID, StringEnumConverter.vendor_REFUND);
                 this.Navigation.PushModalAsync(yourPage);
             }
         }

         private void DeleteCommand_Clicked(object sender, EventArgs e)
         {
             try
             {
                 var listView = this.FindByName < Syncfusion.ListView.XForms.SfListView > ("listView");
                 if (listView != null)
                 {
                     var viewmodel = this.BindingContext as VendorRefundFormViewModel;
                     // The selected entry is cast to Item and its ID is passed to the view model's
                     // delete command. Exceptions from the cast or the command are caught and
                     // shown in an alert.
                     viewmodel.DeleteItemCommand.Execute(((Item)listView.SelectedItem).ID);
                 }
             }

             catch (Exception ex)
             {
                 DisplayAlert("Error!", ex.Message, "OK");
             }
         }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
    }
}
