/*
 * Builds list item views in code for the purchase order form. The name template gives a horizontal
 * row holding a label bound to the item's Name. The attachment template gives a cell whose grid
 * pairs a green Name label with an image button. Clicking that button runs the AttachmentOptions
 * command from the attachment list view's binding context, with the item as parameter. The button
 * binding reads root, so root must be set before LoadDataTemplate is called.
 */
using LorroTix.Behaviors;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
	public partial class PurchaseOrderFormView : ContentPage
	{
		private sealed partial class ListTemplates
		{
			internal sealed class NameItemTemplate
			{
				internal PurchaseOrderFormView root;

				public NameItemTemplate()
				{
				}

				/// <summary>
				/// Returns the StackLayout itself rather than wrapping it in a ViewCell.
				/// </summary>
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
					nameLabel.SetBinding(Label.TextProperty, "Name");

					var layout = new StackLayout
					{
						Padding = new Thickness(2.0, 0.0, 0.0, 2.0),
						Orientation = StackOrientation.Horizontal
					};
					layout.Children.Add(nameLabel);
					return layout;
				}
			}

			internal sealed class AttachmentItemTemplate
			{
				/// <summary>
				/// When this is null at load time, the command binding gets a null source and falls
				/// back to the item's own binding context.
				/// </summary>
				internal PurchaseOrderFormView root;

				public AttachmentItemTemplate()
				{
				}

				internal object LoadDataTemplate()
				{
					var grid = new Grid
					{
						Margin = new Thickness(1.0),
						Padding = new Thickness(2.0),
						BackgroundColor = Color.FromRgb(240, 240, 240)
					};
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
					// Star widths of 0.9 and 0.1 give the label nine tenths of the row and the
					// button one tenth.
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

					var btnAttachment = new SfButton
					{
						StyleId = "btnAttachment"
					};
					btnAttachment.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
					btnAttachment.SetValue(SfButton.BackgroundImageProperty, ImageSource.FromFile("toolbar.png"));

					var clickedBehavior = new EventToCommandBehavior();
					// The command comes from the list view's context, not the item's, while
					// CommandParameter "." hands the item itself to it.
					clickedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
						new Binding("BindingContext.AttachmentOptions", source: root?.FindByName("attachmentListView")));
					clickedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, ".");
					clickedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
					btnAttachment.Behaviors.Add(clickedBehavior);
					grid.Children.Add(btnAttachment, 1, 0);

					var cell = new ViewCell();
					// Each cell gets its own name scope, so every row can register "btnAttachment"
					// without clashing.
					INameScope nameScope = new NameScope();
					NameScope.SetNameScope(cell, nameScope);
					nameScope.RegisterName("btnAttachment", btnAttachment);
					cell.View = grid;
					return cell;
				}
			}
		}

		private sealed partial class SecondaryItemTemplate
		{
			internal PurchaseOrderFormView root;

			public SecondaryItemTemplate()
			{
			}
		}
	}
}
