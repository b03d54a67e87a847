/*
 * Builds, in code, the row templates for two lists on this refund form. One template shows an
 * item's Name in a horizontal stack. The other wraps a shaded grid in a ViewCell, holding the name
 * and a button whose Clicked event runs the attachment list's AttachmentOptions command with that
 * row's item. attachmentListView must already exist when the attachment template is created,
 * because its binding takes that control as its source.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.Extensions;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace LorroTix.Views
{
    public partial class VendorRefundFormView : ContentPage
    {
        private DataTemplate CreateNameItemTemplate()
        {
            // The factory lambda runs once for each item shown, so every row gets its own layout
            // and label, bound to that row's context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                layout.Children.Add(nameLabel);
                return layout;
            });
        }

        private DataTemplate CreateAttachmentItemTemplate()
        {
            // Unlike the name template, this one returns a ViewCell rather than a bare view.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromHex("#F0F0F0")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The two star columns split the row's width 0.9 to 0.1: on a 300-unit row, the
                // name gets 270 and the button 30.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Green,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var btnAttachment = new SfButton
                {
                    StyleId = "btnAttachment",
                    BackgroundColor = Color.Transparent,
                    BackgroundImage = "toolbar.png"
                };
                Grid.SetRow(btnAttachment, 0);
                Grid.SetColumn(btnAttachment, 1);

                var clickBehavior = new EventToCommandBehavior();
                // A row's BindingContext is the attachment item itself, so the command is reached
                // through the list view's own context instead.
                clickBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                    new Binding("BindingContext.AttachmentOptions", source: attachmentListView));
                // "." passes the whole bound item to the command.
                clickBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                clickBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
                btnAttachment.Behaviors.Add(clickBehavior);

                grid.Children.Add(btnAttachment);

                return new ViewCell { View = grid };
            });
        }
    }
}
