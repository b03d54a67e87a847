/*
 * Builds, in code, two item templates for lists on the customer payment post page. One shows an
 * item's bound Name in a label inside a stack layout. The other lays out a row with a green Name
 * label and a transparent image button. That button's Clicked event runs the AttachmentOptions
 * command from attachmentListView's binding context, passing the row's item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.ViewModels;
using LorroTix.Behaviors;
using Syncfusion.XForms.Buttons;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Media.Abstractions;

using Picker = Xamarin.Forms.Picker;
namespace LorroTix.Views
{
	public partial class CustomerPaymentPostView : ContentPage
	{
		private DataTemplate CreateNameItemTemplate()
		{
			// The factory runs each time the template is instantiated, so every item gets its own
			// label and layout; the StackLayout itself is returned as the root.
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
					FontSize = 18.0,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500.0
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var stackLayout = new StackLayout
				{
					Padding = new Thickness(2.0, 0.0, 0.0, 2.0),
					Orientation = StackOrientation.Vertical
				};
				stackLayout.Children.Add(nameLabel);
				return stackLayout;
			});
		}

		private DataTemplate CreateAttachmentItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					Margin = new Thickness(1.0),
					Padding = new Thickness(2.0),
					BackgroundColor = Color.FromHex("#F0F0F0")
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// The star widths split the row 9 to 1: a 300-unit row gives the label 270 and the
				// button 30.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

				var nameLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					TextColor = Color.Green,
					VerticalOptions = LayoutOptions.Center
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");
				grid.Children.Add(nameLabel, 0, 0);

				var btnAttachment = new SfButton { StyleId = "btnAttachment" };
				btnAttachment.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
				btnAttachment.SetValue(SfButton.BackgroundImageProperty, ImageSource.FromFile("toolbar.png"));

				var eventToCommandBehavior = new EventToCommandBehavior();
				// The command is read from attachmentListView's BindingContext because the row's
				// own binding context is the item; "." then passes that item as the command
				// parameter.
				eventToCommandBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: attachmentListView));
				eventToCommandBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
				eventToCommandBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
				btnAttachment.Behaviors.Add(eventToCommandBehavior);
				grid.Children.Add(btnAttachment, 1, 0);

				return new ViewCell { View = grid };
			});
		}
	}
}
