/*
 * Builds two item templates for the quotation form's lists in code rather than XAML. Each returns
 * a DataTemplate whose factory creates a new view tree for every item and binds a label to the
 * item's Name. The attachment template also links a button's Clicked event to a command on the
 * attachment list's binding context, and passes the row's item as the parameter.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
    public partial class SaleQuotationFormView : ContentPage
    {
        DataTemplate CreateNameItemTemplate()
        {
            // Unlike the attachment template, the root here is a plain StackLayout, not a
            // ViewCell.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };
                layout.Children.Add(nameLabel);

                return layout;
            });
        }

        DataTemplate CreateAttachmentItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromHex("#F0F0F0")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths 0.9 and 0.1 split the row in proportion, so a 300-unit-wide row
                // gives the name 270 and the button 30.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Green,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var btnAttachment = new SfButton { StyleId = "btnAttachment" };
                Grid.SetRow(btnAttachment, 0);
                Grid.SetColumn(btnAttachment, 1);
                btnAttachment.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
                btnAttachment.SetValue(SfButton.BackgroundImageProperty, ImageSource.FromFile("toolbar.png"));

                var clickedBehavior = new EventToCommandBehavior();
                // The command comes from attachmentListView's BindingContext, not from the row's,
                // because each row's BindingContext is its own item. attachmentListView is read
                // when each row is built, so it must already be assigned by then.
                clickedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                    new Binding("BindingContext.AttachmentOptions", source: attachmentListView));
                // "." binds the parameter to the row's item, so the command receives the
                // attachment that was tapped.
                clickedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                // The string gives the name of the SfButton event the behavior listens for.
                clickedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
                btnAttachment.Behaviors.Add(clickedBehavior);
                grid.Children.Add(btnAttachment);

                // The grid is wrapped in a ViewCell, the cell type a ListView item template
                // returns.
                return new ViewCell { View = grid };
            });
        }
    }
}
