/*
 * Builds, in code, the item views for PurchaseReceiptFormView's lists: a horizontal row showing an
 * item's Name, and a list cell with a Name label plus an image button. The button's behavior binds
 * to the AttachmentOptions command on the page's own BindingContext and passes the row's item, so
 * the page's view model handles the tap rather than the item. Each template class keeps the owning
 * page in root, and AttachmentTemplate reads that field when LoadDataTemplate runs.
 */
namespace LorroTix.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    using LorroTix.Behaviors;
    using Syncfusion.XForms.Buttons;
    
    
    public partial class PurchaseReceiptFormView : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class PurchaseReceiptTemplates {
            
            internal sealed class ItemNameTemplate {
                internal object[] parentValues;
                internal PurchaseReceiptFormView root;
                
                internal object LoadDataTemplate() {
                    var layout = new StackLayout {
                        Padding = new Thickness(2, 0, 0, 2),
                        Orientation = StackOrientation.Horizontal
                    };
                    // Each call gives the new layout its own fresh name scope, so every generated
                    // row is isolated from the others.
                    NameScope.SetNameScope(layout, new NameScope());
                    
                    var nameLabel = new Label {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 18,
                        TextColor = Color.Black,
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 500
                    };
                    // "Name" resolves against whatever BindingContext the list gives this row when
                    // it displays it.
                    nameLabel.SetBinding(Label.TextProperty, "Name");
                    
                    layout.Children.Add(nameLabel);
                    return layout;
                }
            }
            
            internal sealed class AttachmentTemplate {
                internal object[] parentValues;
                internal PurchaseReceiptFormView root;
                
                internal object LoadDataTemplate() {
                    var cell = new ViewCell();
                    var nameScope = new NameScope();
                    // A fresh scope per cell lets every row register "btnAttachment" under the
                    // same name, once in each scope.
                    NameScope.SetNameScope(cell, nameScope);
                    
                    var grid = new Grid {
                        Margin = new Thickness(1),
                        Padding = new Thickness(2),
                        BackgroundColor = Color.FromHex("#F0F0F0")
                    };
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // Star widths 0.9 and 0.1 split the row 9:1; for a 300-unit-wide grid, that is
                    // 270 for the label and 30 for the button.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
                    
                    var nameLabel = new Label {
                        HorizontalOptions = LayoutOptions.Start,
                        TextColor = Color.Green,
                        VerticalOptions = LayoutOptions.Center
                    };
                    Grid.SetRow(nameLabel, 0);
                    Grid.SetColumn(nameLabel, 0);
                    nameLabel.SetBinding(Label.TextProperty, "Name");
                    grid.Children.Add(nameLabel);
                    
                    var btnAttachment = new SfButton();
                    ((INameScope)nameScope).RegisterName("btnAttachment", btnAttachment);
                    // StyleId falls back to the registered name only when nothing has set it
                    // already.
                    if (btnAttachment.StyleId == null) {
                        btnAttachment.StyleId = "btnAttachment";
                    }
                    Grid.SetRow(btnAttachment, 0);
                    Grid.SetColumn(btnAttachment, 1);
                    btnAttachment.SetValue(SfButton.BackgroundColorProperty, Color.Transparent);
                    btnAttachment.SetValue(SfButton.BackgroundImageProperty, ImageSource.FromFile("toolbar.png"));
                    
                    var clickedBehavior = new EventToCommandBehavior();
                    // Using root as the source resolves the command on the page's view model
                    // instead of on the row item. The value of root is captured when this line
                    // runs.
                    clickedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                        new Binding("BindingContext.AttachmentOptions", source: root));
                    // "." passes the row's own bound item to the command, so the handler knows
                    // which attachment was tapped.
                    clickedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                    // The behavior reacts to the SfButton's Clicked event.
                    clickedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Clicked");
                    btnAttachment.Behaviors.Add(clickedBehavior);
                    
                    grid.Children.Add(btnAttachment);
                    cell.View = grid;
                    return cell;
                }
            }
        }
        
        private sealed partial class ListItemTemplate {
            /// <summary>
            /// ListItemTemplate carries the same parentValues and root fields as the other
            /// templates.
            /// </summary>
            internal object[] parentValues;
            internal PurchaseReceiptFormView root;
        }
    }
}
