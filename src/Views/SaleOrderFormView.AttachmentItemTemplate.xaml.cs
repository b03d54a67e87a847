/*
 * Builds the data template for attachment list rows: each row is a light-grey grid with the item's
 * Name in green beside an image button. The button's Clicked event is routed through a behavior to
 * the AttachmentOptions command on the list view's binding context, passing the row's own item as
 * the parameter.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.XForms.Buttons;

using LorroTix.Behaviors;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
	public partial class SaleOrderFormView: ContentPage
	{
		private DataTemplate CreateAttachmentItemTemplate()
		{
			return new DataTemplate(() =>
			{
				Grid attachmentGrid = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2),
					BackgroundColor = Color.FromHex("#F0F0F0")
				};
				attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// The two star columns split the width 9:1, so on a 300-unit-wide row the label
				// gets 270 and the button 30.
				attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
				attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

				Label nameLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
					TextColor = Color.Green
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");
				attachmentGrid.Children.Add(nameLabel, 0, 0);

				SfButton btnAttachment = new SfButton
				{
					StyleId = "btnAttachment",
					BackgroundColor = Color.Transparent,
					BackgroundImage = "toolbar.png"
				};

				EventToCommandBehavior clickBehavior = new EventToCommandBehavior();
				// The source is the list view, not the row, because the row's binding context is
				// the attachment item, which is bound to the command parameter.
				clickBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: this.attachmentListView));
				clickBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
				clickBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
				btnAttachment.Behaviors.Add(clickBehavior);
				attachmentGrid.Children.Add(btnAttachment, 1, 0);

				return new ViewCell { View = attachmentGrid };
			});
		}
	}
}
