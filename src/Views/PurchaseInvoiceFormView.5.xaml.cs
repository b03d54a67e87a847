using LorroTix.ApplicationConfigurationServices;
using LorroTix.Behaviors;
using LorroTix.Services;
using LorroTix.ViewModels;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PurchaseInvoiceViewModel = LorroTix.ViewModels.PurchaseInvoiceFormViewModel;

namespace LorroTix.Views
{
    public partial class PurchaseInvoiceFormView : ContentPage
    {
        IDocumentOrTransactionView parentPageModel = null;

        public IServiceProvider ServiceProvider { get; }

        public ApplicationDataServices applicationDataServices { get; }

        /// <summary>
        /// Takes the form's view model and becomes its page. The view model also serves as the
        /// document/transaction parent model and gets a back reference through MasterPage.
        /// </summary>
        public PurchaseInvoiceFormView(PurchaseInvoiceViewModel paymentInvoiceFormViewModel)
        {
            InitializeComponent();
            // Save and Submit go into the toolbar only on Android. On other platforms these two
            // items are never added here, so they stay out of ToolbarItems unless the XAML places
            // them.
            if (Device.RuntimePlatform == Device.Android)
            {
                this.ToolbarItems.Add(this.SaveButton); this.ToolbarItems.Add(this.SubmitButton);
            }

            Title = TalsaRen.GetTableName("POS.PURCHASE_INVOICES");
            parentPageModel = paymentInvoiceFormViewModel;

            // MasterPage is set before BindingContext, so anything the view model does in response
            // to binding can already reach this page.
            paymentInvoiceFormViewModel.MasterPage = this;
            this.BindingContext = paymentInvoiceFormViewModel;

            // Template mode reuses the Save toolbar item with a template icon and caption instead
            // of adding a separate button.
            if (paymentInvoiceFormViewModel.IsTemplate == true)
            {
                this.SaveButton.IconImageSource = "TemplateIcon.png";
                SaveButton.Text = "template";
            }

            // Swipe handling is wired only for existing invoices. A new invoice gets double-tap
            // only, so swiping rows on an unsaved form has no view model handler.
            if (paymentInvoiceFormViewModel.IsNew == false)
            {
                this.detailGrid.SwipeEnded += paymentInvoiceFormViewModel.Grid_SwipeEnded;
                this.detailGrid.GridDoubleTapped += paymentInvoiceFormViewModel.Grid_DoubleTapped;
            }
            else
            {
                this.detailGrid.GridDoubleTapped += paymentInvoiceFormViewModel.Grid_DoubleTapped;
            }
        }

        /// <summary>
        /// Builds the row template for the invoice lines in code. Each cell binds to a line object
        /// with Product.Name, Description, MyQuantity, Price, DiscountAmount, TaxAmount, NetAmount,
        /// TaxId, TaxRate, DisplayError, SerialNumber and BorderColor. The factory runs once per
        /// realized cell, so resource lookups here repeat for every row.
        /// </summary>
        private DataTemplate CreateDetailItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // May be null if neither the page nor the application defines the key. The
                // bindings below then run without a converter.
                var decimalConverter = FindResource("DecimalConverter") as IValueConverter;

                var viewCell = new ViewCell();

                var rootGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1, 6, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP
                };
                // The frame border colour follows the line's BorderColor, so a line can tint its
                // own card, for example to flag a validation error.
                frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                var grid = new Grid
                {
                    StyleId = "grid",
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var contentGrid = new Grid { RowSpacing = 0 };
                // Star widths of 70 and 30 give the product details about 70% of the row and the
                // net amount column the remaining 30%.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

                // Product, description and line amounts
                var productGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(productGrid, 0);
                Grid.SetColumn(productGrid, 0);
                productGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var productStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(productStack, 0);
                Grid.SetColumn(productStack, 0);

                var productNameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var productNameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindResource("HeadingLableFont") as Style
                };
                productNameLabel.SetBinding(Label.TextProperty, "Product.Name");
                productNameStack.Children.Add(productNameLabel);
                productStack.Children.Add(productNameStack);

                var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var description = new Label { StyleId = "description" };
                // The description label collapses when the bound text yields false from
                // StringNullOrEmptyBoolConverter, so lines without a description take no vertical
                // space.
                description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: FindResource("StringNullOrEmptyBoolConverter") as IValueConverter));
                description.LineBreakMode = LineBreakMode.WordWrap;
                description.Style = FindResource("LableFont") as Style;
                description.SetBinding(Label.TextProperty, "Description");
                descriptionStack.Children.Add(description);
                productStack.Children.Add(descriptionStack);

                var amountsStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 13
                };

                var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
                quantityStack.Children.Add(CreateCaptionLabel("Qty"));
                var quantityLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                // Group separators with two fixed decimals, e.g. 1234.5 shows as "1,234.50".
                quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
                quantityStack.Children.Add(quantityLabel);
                amountsStack.Children.Add(quantityStack);

                var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
                priceStack.Children.Add(CreateCaptionLabel("Price"));
                var priceLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                // Price is not bound to Label.Text directly. DecimalFormatBehavior receives the
                // converted value and formats the label itself.
                var priceBehavior = new DecimalFormatBehavior();
                priceBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: decimalConverter));
                priceLabel.Behaviors.Add(priceBehavior);
                priceStack.Children.Add(priceLabel);
                amountsStack.Children.Add(priceStack);

                var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
                discountStack.Children.Add(CreateCaptionLabel("Disc"));
                var discountLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: decimalConverter));
                discountStack.Children.Add(discountLabel);
                amountsStack.Children.Add(discountStack);

                var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
                var taxCaptionLabel = CreateCaptionLabel("Tax Amount");
                // The caption and the value share the same visibility converter, so "Tax Amount"
                // and its number are always shown or hidden together.
                taxCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: FindResource("IfDecimalValueExistConverter") as IValueConverter));
                taxStack.Children.Add(taxCaptionLabel);
                var taxAmountLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                taxAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: FindResource("IfDecimalValueExistConverter") as IValueConverter));
                // Fixed two decimals with no group separator, unlike the quantity format. For
                // example, 1234.5 shows as "1234.50".
                taxAmountLabel.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.TwoWay, decimalConverter, stringFormat: "{0:0.00}"));
                taxStack.Children.Add(taxAmountLabel);
                amountsStack.Children.Add(taxStack);

                productStack.Children.Add(amountsStack);
                productGrid.Children.Add(productStack);
                contentGrid.Children.Add(productGrid);

                // Net amount, tax rate and validation state
                var netAmountGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(netAmountGrid, 0);
                Grid.SetColumn(netAmountGrid, 1);

                var netAmountOuterStack = new StackLayout { Orientation = StackOrientation.Vertical };

                var netAmountStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                var netAmountLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindResource("LableFont") as Style
                };
                var netAmountBehavior = new DecimalFormatBehavior();
                netAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: decimalConverter));
                netAmountLabel.Behaviors.Add(netAmountBehavior);
                netAmountStack.Children.Add(netAmountLabel);
                netAmountOuterStack.Children.Add(netAmountStack);

                var taxRateLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
                // The tax rate shows only when TaxId passes ValidObjectConverter, so untaxed lines
                // show no "+0.00% Tax" text.
                taxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: FindResource("ValidObjectConverter") as IValueConverter));
                taxRateLabel.Style = FindResource("LableFont") as Style;
                // The text is prefixed with "+", e.g. a TaxRate of 7.5 reads "+7.50% Tax".
                taxRateLabel.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
                taxRateLabel.TextColor = Color.FromHex("#1AA1D6");
                netAmountOuterStack.Children.Add(taxRateLabel);

                var validationErrorLabel = new Label();
                // The caption is fixed text. Only its visibility depends on the line, through
                // DisplayError.
                validationErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                validationErrorLabel.Style = FindResource("LableFont") as Style;
                validationErrorLabel.Text = "Validation Error";
                validationErrorLabel.TextColor = Color.Red;
                netAmountOuterStack.Children.Add(validationErrorLabel);

                netAmountGrid.Children.Add(netAmountOuterStack);
                contentGrid.Children.Add(netAmountGrid);

                // Serial number
                var serialNumberGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // This is row 1 of contentGrid, but contentGrid declares no row definitions. The
                // Grid adds an implicit row, placing the serial number below the product and net
                // amount block.
                Grid.SetRow(serialNumberGrid, 1);
                Grid.SetColumn(serialNumberGrid, 0);
                // Spans both columns so a long serial number can wrap across the full card width.
                Grid.SetColumnSpan(serialNumberGrid, 2);
                serialNumberGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var serialNumberOuterStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(serialNumberOuterStack, 0);
                Grid.SetColumn(serialNumberOuterStack, 0);

                var serialNumberStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var serialNumberLabel = new Label { StyleId = "LblSerialNumber" };
                serialNumberLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SerialNumber", converter: FindResource("StringNullOrEmptyBoolConverter") as IValueConverter));
                serialNumberLabel.LineBreakMode = LineBreakMode.WordWrap;
                serialNumberLabel.Style = FindResource("LableFont") as Style;
                serialNumberLabel.SetBinding(Label.TextProperty, "SerialNumber");
                serialNumberStack.Children.Add(serialNumberLabel);
                serialNumberOuterStack.Children.Add(serialNumberStack);
                serialNumberGrid.Children.Add(serialNumberOuterStack);
                contentGrid.Children.Add(serialNumberGrid);

                grid.Children.Add(contentGrid);
                frame.Content = grid;
                rootGrid.Children.Add(frame);
                viewCell.View = rootGrid;
                return viewCell;
            });
        }

        /// <summary>
        /// Shared caption style for the amount headings: single line, LableFont style, green text.
        /// </summary>
        private Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = FindResource("LableFont") as Style,
                Text = text,
                TextColor = Color.Green
            };
        }

        /// <summary>
        /// Looks in the page resources first, then the application resources. A page-level key
        /// therefore overrides an app-wide one with the same name. Returns null when the key is in
        /// neither, so callers cast with "as" and accept null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

    }
}
