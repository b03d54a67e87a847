/*
 * Code-behind for a purchase order detail page, plus a nested builder that assembles a discount
 * row in code. When the page appears or disappears, it takes the view model from BindingContext
 * and forwards the matching lifecycle call to it. DiscountTemplate nests grids and stack layouts
 * inside a framed ViewCell, binding a name label and three value labels to the cell's binding
 * context. Styles and converters come from application-level resources by key.
 */
using LorroTix.Core;
using LorroTix.Services;
using LorroTix.ViewModels.PurchaseOrder;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\PurchaseOrder\\PurchaseOrderDetailFormView.xaml")]
    public partial class PurchaseOrderDetailFormView : ContentPage
    {
        /// <summary>
        /// Reassigned from BindingContext in both lifecycle overrides, so a context replaced
        /// between appearing and disappearing still gets the call.
        /// </summary>
        IViewmodelAware viewModel;

        public PurchaseOrderDetailFormView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must be an IViewmodelAware before the page appears: another type
            // fails the cast, and a null context passes the cast but throws on the call.
            viewModel = (IViewmodelAware)BindingContext;
            viewModel.OnPageAppearing(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cast again rather than reusing the field, so the current context gets the
            // disappearing call.
            viewModel = (IViewmodelAware)BindingContext;
            viewModel.OnPageDisappearing();
        }

        /// <summary>
        /// Builds one discount row as a ViewCell whose controls bind to Discount.Name, BorderColor
        /// and the percent, amount and price values and flags on the item.
        /// </summary>
        private sealed class DiscountTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var outerGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };

                var frame = new Frame
                {
                    Margin = new Thickness(1, 1, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP
                };
                // Each cell gets its own name scope, so "frame" resolves to this cell's frame and
                // not to a frame in another row.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                // An existing StyleId is left unchanged; only a missing one is set to the
                // registered name.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }
                // TwoWay lets a border colour set on the frame flow back to the item's BorderColor
                // property.
                frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                var frameGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(frameGrid, 0);
                Grid.SetColumn(frameGrid, 0);
                frameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var spacingGrid = new Grid { RowSpacing = 0 };

                var contentGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(contentGrid, 0);
                Grid.SetColumn(contentGrid, 0);
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var nameColumn = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(nameColumn, 0);
                Grid.SetColumn(nameColumn, 0);
                var nameRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13 };
                var nameHolder = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = (Style)Resource("LableFont"),
                    FontSize = 14
                };
                nameLabel.SetBinding(Label.TextProperty, "Discount.Name");
                nameHolder.Children.Add(nameLabel);
                nameRow.Children.Add(nameHolder);
                nameColumn.Children.Add(nameRow);
                contentGrid.Children.Add(nameColumn);

                var valueColumn = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(valueColumn, 0);
                Grid.SetColumn(valueColumn, 1);
                var valueRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13 };

                // Each of the three holders is shown by its own flag (IsDiscountInPercent,
                // IsDiscountInAmount, IsDiscountInPrice), so the item decides which value forms
                // appear.
                var percentHolder = new StackLayout { Orientation = StackOrientation.Horizontal };
                percentHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPercent", BindingMode.TwoWay));
                percentHolder.HorizontalOptions = LayoutOptions.Center;
                percentHolder.VerticalOptions = LayoutOptions.Center;
                // If the converted value is the number 12.5, this format shows "12.50 %".
                percentHolder.Children.Add(CreateValueLabel("DiscountInPercent", "{0:0.00} %"));
                valueRow.Children.Add(percentHolder);

                var amountHolder = new StackLayout { Orientation = StackOrientation.Horizontal };
                amountHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInAmount", BindingMode.TwoWay));
                amountHolder.Children.Add(CreateValueLabel("DiscountInAmount", "{0:0.00}"));
                valueRow.Children.Add(amountHolder);

                var priceHolder = new StackLayout { Orientation = StackOrientation.Horizontal };
                priceHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPrice", BindingMode.TwoWay));
                // The "0" format shows no decimals, so a converted value of 3.6 appears as "4 dp".
                priceHolder.Children.Add(CreateValueLabel("DiscountInPrice", "{0:0} dp"));
                valueRow.Children.Add(priceHolder);

                valueColumn.Children.Add(valueRow);
                contentGrid.Children.Add(valueColumn);

                spacingGrid.Children.Add(contentGrid);
                frameGrid.Children.Add(spacingGrid);
                frame.Content = frameGrid;
                outerGrid.Children.Add(frame);
                cell.View = outerGrid;
                return cell;
            }

            /// <summary>
            /// Both bindings share one path: IfDecimalValueExistConverter controls whether the
            /// label is visible, and DecimalConverter produces the value that stringFormat then
            /// formats into the text.
            /// </summary>
            static Label CreateValueLabel(string path, string stringFormat)
            {
                var label = new Label();
                label.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(path, converter: (IValueConverter)Resource("IfDecimalValueExistConverter")));
                label.LineBreakMode = LineBreakMode.NoWrap;
                label.Style = (Style)Resource("LableFont");
                label.FontSize = 14;
                label.SetBinding(Label.TextProperty,
                    new Binding(path, converter: (IValueConverter)Resource("DecimalConverter"), stringFormat: stringFormat));
                return label;
            }

            /// <summary>
            /// Reads only the application-wide dictionary, so each key used here must be defined
            /// there and not just on the page.
            /// </summary>
            static object Resource(string key)
            {
                return Application.Current.Resources[key];
            }
        }
    }
}
