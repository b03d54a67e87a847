/*
 * Builds two list item templates for the purchase return form, each creating fresh controls
 * whenever a row is made. The name template is a horizontal stack holding a label bound to the
 * item's Name. The attachment template is a cell with a green Name label and a transparent image
 * button. The button's Clicked event runs the AttachmentOptions command from attachmentListView's
 * binding context and passes the row's item.
 */
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
  public partial class PurchaseReturnFormView : ContentPage
  {
    private DataTemplate CreateItemNameTemplate()
    {
      // The factory returns a bare layout rather than a cell.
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

    private DataTemplate CreateAttachmentItemTemplate()
    {
      return new DataTemplate(() =>
      {
        var grid = new Grid
        {
          Margin = new Thickness(1),
          Padding = new Thickness(2),
          BackgroundColor = Color.FromRgb(240, 240, 240)
        };
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        // The 0.9 and 0.1 star widths give the label nine tenths of the row and the button one
        // tenth.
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

        var attachmentButton = new SfButton
        {
          StyleId = "btnAttachment"
        };
        Grid.SetRow(attachmentButton, 0);
        Grid.SetColumn(attachmentButton, 1);
        attachmentButton.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
        attachmentButton.SetValue(SfButton.BackgroundImageProperty, ImageSource.FromFile("toolbar.png"));

        var clickBehavior = new EventToCommandBehavior();
        // The source is attachmentListView, so the path reads the list view's BindingContext
        // rather than the row item that each cell inherits.
        clickBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
          new Binding("BindingContext.AttachmentOptions", source: attachmentListView));
        // The "." path makes the parameter the row's own item, so the command knows which
        // attachment was tapped.
        clickBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, ".");
        clickBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
        attachmentButton.Behaviors.Add(clickBehavior);
        grid.Children.Add(attachmentButton);

        var cell = new ViewCell { View = grid };
        // Each cell gets its own name scope, so "btnAttachment" is registered once per row and not
        // shared across rows.
        var nameScope = new NameScope();
        NameScope.SetNameScope(cell, nameScope);
        ((INameScope)nameScope).RegisterName("btnAttachment", attachmentButton);
        return cell;
      });
    }
  }
}
