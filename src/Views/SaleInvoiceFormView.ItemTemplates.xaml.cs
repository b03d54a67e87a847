/*
 * Builds, in code, the row visuals for lists on the sale invoice page. NameItemTemplate returns a
 * horizontal stack holding a label bound to the item's Name. AttachmentItemTemplate returns a cell
 * with a green name label and an image button whose Clicked event runs a command from the page's
 * binding context. That command binding uses root as its source, so root must be set before
 * LoadDataTemplate runs.
 */
using LorroTix.Behaviors;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleInvoiceFormView : ContentPage
	{
		private sealed partial class ItemTemplates
		{
			internal sealed class NameItemTemplate
			{
				/// <summary>
				/// Nothing in this file reads parentValues; root is read only by
				/// AttachmentItemTemplate.
				/// </summary>
				internal object[] parentValues;

				internal SaleInvoiceFormView root;

				internal object LoadDataTemplate()
				{
					var nameLabel = new Label
					{
						Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
						FontSize = 18.0,
						TextColor = Color.Black,
						VerticalOptions = LayoutOptions.Center,
						WidthRequest = 500.0
					};
					// The "Name" path resolves against each row's own binding context, which is
					// the listed item.
					nameLabel.SetBinding(Label.TextProperty, "Name");

					var layout = new StackLayout
					{
						Padding = new Thickness(2.0, 0.0, 0.0, 2.0),
						Orientation = StackOrientation.Horizontal
					};
					layout.Children.Add(nameLabel);
					// This returns the bare layout, while AttachmentItemTemplate wraps its grid in
					// a ViewCell.
					return layout;
				}
			}

			internal sealed class AttachmentItemTemplate
			{
				internal object[] parentValues;

				internal SaleInvoiceFormView root;

				internal object LoadDataTemplate()
				{
					var grid = new Grid
					{
						Margin = new Thickness(1.0),
						Padding = new Thickness(2.0)
					};
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
					// The 0.9 and 0.1 star widths split the grid's inner width nine to one; a
					// 300-unit interior gives the label 270 and the button 30.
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
					// The background is transparent so only the toolbar image is drawn on the
					// button.
					attachmentButton.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
					attachmentButton.SetValue(SfButton.BackgroundImageProperty, ImageSource.FromFile("toolbar.png"));

					var optionsBehavior = new EventToCommandBehavior();
					// The row's own binding context is the attachment, so the command is looked up
					// on the page's context instead.
					optionsBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: root));
					// The "." path passes the whole row item as the parameter, not one of its
					// properties.
					optionsBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
					// The event is named by a string, so it has to match the button's Clicked
					// event exactly.
					optionsBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
					attachmentButton.Behaviors.Add(optionsBehavior);
					grid.Children.Add(attachmentButton);

					return new ViewCell
					{
						View = grid
					};
				}
			}
		}

		private sealed partial class PageTemplate
		{
			/// <summary>
			/// PageTemplate carries the same two fields, but this file gives it no
			/// LoadDataTemplate.
			/// </summary>
			internal object[] parentValues;

			internal SaleInvoiceFormView root;
		}
	}
}
