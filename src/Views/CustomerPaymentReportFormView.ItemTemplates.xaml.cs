/*
 * Builds the two row layouts used for names on the customer payment report page. Each
 * LoadDataTemplate call creates a new horizontal stack holding one 18-point black label whose text
 * is bound to a Name property, so every row gets its own views. The two templates differ only in a
 * 10-unit left margin on the label, which shifts names to the right in the indented form.
 */
namespace LorroTix.Views {
    using Xamarin.Forms;
    
    
    public partial class CustomerPaymentReportFormView : ContentPage {
        
        private sealed partial class ItemTemplates {
            
            internal sealed class IndentedNameTemplate {
                
                internal object[] parentValues;
                
                internal CustomerPaymentReportFormView root;
                
                public IndentedNameTemplate() {
                }
                
                internal object LoadDataTemplate() {
                    StackLayout layout = new StackLayout {
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(2, 0, 0, 2),
                        };
                    // The 10-unit left margin adds to the stack's 2-unit left padding, putting the
                    // text 12 units in, against 2 in NameTemplate.
                    Label nameLabel = new Label {
                            Margin = new Thickness(10, 0, 0, 0),
                            FontSize = 18,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 500,
                        };
                    // The path is resolved against whatever binding context the layout inherits
                    // when placed in a row.
                    nameLabel.SetBinding(Label.TextProperty, "Name");
                    layout.Children.Add(nameLabel);
                    return layout;
                }
            }
            
            internal sealed class NameTemplate {
                
                internal object[] parentValues;
                
                internal CustomerPaymentReportFormView root;
                
                public NameTemplate() {
                }
                
                internal object LoadDataTemplate() {
                    StackLayout layout = new StackLayout {
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(2, 0, 0, 2),
                        };
                    Label nameLabel = new Label {
                            FontSize = 18,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 500,
                        };
                    nameLabel.SetBinding(Label.TextProperty, "Name");
                    layout.Children.Add(nameLabel);
                    return layout;
                }
            }
        }
    }
}
