/*
 * Builds two list templates in code for the sale-return page: a group header that shows each
 * group's Name in a large black label, and an attachment row with a green Name label beside an
 * image button. Each template is a factory that runs once per displayed item, so every item gets
 * its own views and its own name scope. The attachment button sends its Clicked event through a
 * behavior to the AttachmentOptions command of the page element named "attachmentListView", with
 * the row's item as the parameter.
 */
namespace LorroTix.Views
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Internals;
    using global::Syncfusion.XForms.Buttons;
    using global::LorroTix.Behaviors;

    public partial class SaleReturnFormView : global::Xamarin.Forms.ContentPage
    {
        DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Vertical
                };
                // A new name scope for each header keeps names registered in one header from
                // clashing with names in another.
                NameScope.SetNameScope(headerLayout, new NameScope());

                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                headerLayout.Children.Add(nameLabel);
                return headerLayout;
            });
        }

        DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var scope = new NameScope();
                NameScope.SetNameScope(cell, scope);

                var btnAttachment = new SfButton();
                ((INameScope)scope).RegisterName("btnAttachment", btnAttachment);
                if (btnAttachment.StyleId == null)
                    btnAttachment.StyleId = "btnAttachment";

                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = new Color(0.9411764740943909, 0.9411764740943909, 0.9411764740943909, 1)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The 0.9 and 0.1 star widths split the row 90/10; for example, a 300-unit row
                // gives the label 270 units and the button 30.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Green,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(nameLabel);

                Grid.SetRow(btnAttachment, 0);
                Grid.SetColumn(btnAttachment, 1);
                btnAttachment.BackgroundColor = Color.Transparent;
                btnAttachment.BackgroundImage = "toolbar.png";

                var clickBehavior = new EventToCommandBehavior();
                // The command's source is the element named "attachmentListView" in the page's
                // scope, so the command comes from that list's BindingContext, not from the row
                // item.
                clickBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                    new Binding("BindingContext.AttachmentOptions", source: this.FindByName("attachmentListView")));
                // "." binds the parameter to the cell's own binding context, which is the row's
                // item.
                clickBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                clickBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
                btnAttachment.Behaviors.Add(clickBehavior);
                grid.Children.Add(btnAttachment);

                cell.View = grid;
                return cell;
            });
        }
    }
}
