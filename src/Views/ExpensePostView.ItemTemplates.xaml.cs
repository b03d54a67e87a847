/*
 * Builds two code-defined item templates for list views on the expense page. The option template
 * shows each item's bound Name in a label whose enabled state is also bound. The attachment
 * template lays out a grey row with a green Name label and an icon button whose Clicked event runs
 * the attachment list's AttachmentOptions command for that row.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
	public partial class ExpensePostView : ContentPage
	{
		private DataTemplate CreateOptionItemTemplate()
		{
			return new DataTemplate(() =>
			{
				StackLayout layout = new StackLayout
				{
					Padding     = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal
				};
				Label lblName = new Label
				{
					Margin          = new Thickness(10, 0, 0, 0),
					FontSize        = 18,
					TextColor       = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest    = 500
				};
				// The binding is two-way, so a change to the label's IsEnabled is written back to
				// the item.
				lblName.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				lblName.SetBinding(Label.TextProperty, new Binding("Name"));
				layout.Children.Add(lblName);
				return layout;
			});
		}

		private DataTemplate CreateAttachmentItemTemplate()
		{
			return new DataTemplate(() =>
			{
				ViewCell cell = new ViewCell();
				Grid grid = new Grid
				{
					Margin          = new Thickness(1),
					Padding         = new Thickness(2),
					BackgroundColor = Color.FromRgb(240, 240, 240)
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// The 0.9 and 0.1 star widths give the name about nine times the button's share,
				// roughly 270 to 30 in a 300-unit row.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

				Label lblName = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					TextColor         = Color.Green,
					VerticalOptions   = LayoutOptions.Center
				};
				lblName.SetBinding(Label.TextProperty, new Binding("Name"));
				grid.Children.Add(lblName, 0, 0);

				SfButton btnAttachment = new SfButton
				{
					StyleId         = "btnAttachment",
					BackgroundColor = Color.Transparent,
					BackgroundImage = "toolbar.png"
				};
				EventToCommandBehavior clickedBehavior = new EventToCommandBehavior();
				// Inside a cell the binding context is the row's item, so the command is read from
				// attachmentListView's own binding context instead.
				clickedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: attachmentListView));
				// The "." path passes the row's whole item to the command.
				clickedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
				clickedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
				btnAttachment.Behaviors.Add(clickedBehavior);
				grid.Children.Add(btnAttachment, 1, 0);

				cell.View = grid;
				return cell;
			});
		}
	}
}
