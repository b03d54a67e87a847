/*
 * Builds, in code, the view for a sort action in the sale taxes list: a white-outlined frame
 * holding a blue tile with a 28×28 icon at its centre. The icon's source binds to SortIcon on
 * whatever binding context the view receives. The tap binds to the page's saleTaxesListView
 * instead, so its command comes from the list view's binding context rather than the row's. root
 * must be assigned before LoadDataTemplate runs, because the list view is looked up through it.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        private sealed partial class SaleTaxSwipeTemplates
        {
            internal sealed class SortSwipeTemplate
            {
                internal object[] parentValues;
                /// <summary>
                /// Page whose name scope is searched for saleTaxesListView; LoadDataTemplate
                /// dereferences it without a check, so it must be set first.
                /// </summary>
                internal SaleInvoiceDetailFormView root;

                /// <summary>
                /// Each call builds a new view tree, so every item gets its own icon and tap
                /// recognizer.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var sortIcon = new Image
                    {
                        BackgroundColor = Color.Transparent,
                        HeightRequest   = 28,
                        WidthRequest    = 28
                    };
                    sortIcon.SetBinding(Image.SourceProperty, new Binding("SortIcon"));

                    var saleTaxesListView = root.FindByName("saleTaxesListView");
                    var sortTap = new TapGestureRecognizer();
                    // Binding through the list view lets every row invoke the one
                    // SaleTaxSortCommand on the list's context.
                    sortTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SaleTaxSortCommand", source: saleTaxesListView));
                    // Path "." with the list view as source passes the list view itself as the
                    // command parameter.
                    sortTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: saleTaxesListView));

                    return new Grid
                    {
                        Margin = 1, Padding = 2,
                        Children =
                        {
                            new Frame
                            {
                                StyleId = "frame",
                                HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                                Margin = new Thickness(1, 10, 1, 1),
                                Padding = 1, CornerRadius = 2,
                                OutlineColor = Color.White,
                                Content = new Grid
                                {
                                    Padding = new Thickness(10, 10, 10, 10),
                                    BackgroundColor = Color.FromHex("#009EDA"), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill,
                                    GestureRecognizers = { sortTap },
                                    Children =
                                    {
                                        new Grid
                                        {
                                            // Centring keeps this grid at the icon's requested
                                            // size instead of stretching it across the tile.
                                            HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center,
                                            Children =
                                            {
                                                { sortIcon, 0, 0 }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    };
                }
            }

            internal sealed partial class EmptyTemplate
            {
                internal object[] parentValues;
                internal SaleInvoiceDetailFormView root;
            }
        }
    }
}
