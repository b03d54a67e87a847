/*
 * Builds, in code, the two pieces of a confirmation popup: a bold, wrapping title, and a body that
 * holds an out-of-stock grid beside a gray text label. Neither piece holds data itself. Every
 * value comes from bindings by property name, so the elements show whatever their inherited
 * binding context exposes.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class PurchaseReceiptFormView : ContentPage
    {
        /// <summary>
        /// Returns a new header StackLayout on each call. Padding is set only on the left and top,
        /// so the title centers within the remaining width.
        /// </summary>
        private object LoadDataTemplate()
        {
            var titleLabel = new Label ()
                                {
                                    FontSize = 19,
                                    TextColor = Color.Black,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    LineBreakMode = LineBreakMode.WordWrap
                                };
            // This binds by a string path, so a misspelled or renamed property is not caught at
            // compile time and the title simply stays empty.
            titleLabel.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");

            return new StackLayout
            {
                Children = {
                            titleLabel
                        },
                Padding = new Thickness(20, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }

        private object GridDataTemplate()
        {
            // Columns are declared by hand because AutoGenerateColumns is off. Each MappingName
            // must match a property on the items in OutOfStockItems, and ColumnSizer.Auto sizes
            // each column to its content.
            var dataGrid = new SfDataGrid ()
                                {
                                    StyleId = "dataGrid",
                                    ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.Auto,
                                    AutoGenerateColumns = false,
                                    Columns = {
                                                new GridTextColumn (){
                                                    HeaderText ="Product Name",
                                                    MappingName ="ProductName"
                                                },
                                                new GridTextColumn (){
                                                    HeaderText ="Batch Number",
                                                    MappingName ="BatchNumber"
                                                },
                                                new GridTextColumn (){
                                                    HeaderText ="Serial Number",
                                                    MappingName ="SerialNumber"
                                                },
                                                new GridTextColumn (){
                                                    MappingName ="Message",
                                                }
                                            }
                                    };
            // The grid and the label each bind their visibility to a separate flag, so the view
            // model can show either, both or neither.
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");

            var contentLabel = new Label ()
                            {
                                BackgroundColor = Color.White,
                                TextColor = Color.Gray,
                                FontSize =16
                            };
            contentLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
            contentLabel.SetBinding(Label.TextProperty, "ConfirmationPopupContent");

            // Horizontal orientation places the grid and the label side by side rather than one
            // above the other.
            return new StackLayout
            {
                StyleId = "stack",
                BackgroundColor = Color.White,
                Children = {
                            dataGrid,
                            contentLabel
                        },
                Padding = new Thickness(20, 10, 5, 5),
                Orientation = StackOrientation.Horizontal
            };
        }
    }
}
