/*
 * Builds the row templates for two list views in code: one row shows only an item's Name, the
 * other shows the Name beside a button. Each factory returns a DataTemplate whose lambda runs once
 * per created row, so every row gets its own controls bound to that row's item. In the attachment
 * row, clicking the button runs a command taken from the attachment list's binding context.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class CustomerRefundPostView : ContentPage
	{
		private DataTemplate CreateNameItemTemplate()
		{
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

				// This StackLayout is the row view itself, not wrapped in a ViewCell as the
				// attachment row is.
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
					BackgroundColor = Color.FromHex("#F0F0F0")
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// Star weights split the width 0.9 to 0.1, so the name takes nine times the
				// button's width.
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

				var clickedBehavior = new EventToCommandBehavior();
				// A row's BindingContext is its item, so the command comes from
				// attachmentListView's BindingContext; the field is read each time a row is built,
				// so it must already be set.
				clickedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: attachmentListView));
				// The "." path passes the row's own item, so the command knows which attachment
				// was clicked.
				clickedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
				clickedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
				btnAttachment.Behaviors.Add(clickedBehavior);
				grid.Children.Add(btnAttachment, 1, 0);

				return new ViewCell { View = grid };
			});
		}
	}
}
