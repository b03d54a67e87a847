/*
 * Builds the page that lists purchase invoices and sorts that list newest first. It also holds a
 * private helper that builds, in code, the card cell for one invoice. On the left side of the card
 * are the vendor name, invoice date and due date. On the right side are the number with its
 * status, the net amount and the balance. Each label is bound by property path to the invoice the
 * cell displays, and most take their style and value converter from the application's resource
 * dictionary.
 */
using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseInvoiceListView : ContentPage
	{
		public PurchaseInvoiceListView ()
		{
			InitializeComponent ();

			// This must run after InitializeComponent, because the XAML-named listView only exists
			// once that call has run. The descriptor makes the Syncfusion data source order items
			// by their Date property in descending order, so the latest invoice comes first.
			listView.DataSource.SortDescriptors.Add(
                new SortDescriptor
                {
                    PropertyName = "Date",
                    Direction = ListSortDirection.Descending
                });
		}

        /// <summary>
        /// Builds the card in layers: cellGrid holds itemFrame, which holds frameGrid, which holds
        /// the two-column columnsGrid. The left and right grids are filled first and joined into
        /// these layers at the end. The method creates no data of its own: every value shown comes
        /// from bindings that resolve against the BindingContext of the cell that holds them.
        /// </summary>
        private static ViewCell LoadItemTemplate()
        {
            ViewCell itemCell = new ViewCell();

            // This outer grid's light grey background and 1-unit margin show as a thin border
            // around the white-outlined frame, separating adjacent cards.
            Grid cellGrid = new Grid()
            {
                Margin = new Thickness(1),
                Padding = new Thickness(2),
                BackgroundColor = Color.FromRgb(240, 240, 240),
            };

            Frame itemFrame = new Frame()
            {
                StyleId = "frame",
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                OutlineColor = Color.White,
            };
            // Shadow is turned on only when the runtime platform string is exactly "Android" or
            // "UWP"; on any other platform the frame is drawn flat.
            itemFrame.HasShadow = Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "UWP" ? true : false;

            Grid frameGrid = new Grid()
            {
                StyleId = "grid",
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0,
            };
            // The single star row fills all the height the frame gives it, so the card content
            // takes the whole padded area.
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid columnsGrid = new Grid() { RowSpacing = 0 };
            columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Both columns are 1 star, so each gets half the width. For a 300-unit-wide inner
            // area, the left and right halves get 150 each.
            columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            #region Left side

            Grid leftGrid = new Grid()
            {
                VerticalOptions = LayoutOptions.Center,
            };
            // This is the grid's only row, so its 2-star weight has nothing to be measured against
            // and the row simply takes all the height.
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

            StackLayout leftStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            StackLayout vendorStack = new StackLayout()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"],
            };
            Label vendorNameLable = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                TextColor = Color.Black,
            };
            // The dotted path reads Name from the invoice's Vendor object, not from the invoice
            // itself.
            vendorNameLable.SetBinding(Label.TextProperty, "Vendor.Name");
            vendorStack.Children.Add(vendorNameLable);
            leftStack.Children.Add(vendorStack);

            StackLayout invoiceDateStack = new StackLayout()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"],
            };
            // The 140 minimum width on both date captions gives each date row the same caption
            // width.
            Label invoiceDateCaption = new Label()
            {
                MinimumWidthRequest = 140,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                Text = "Date:",
                TextColor = Color.Green,
            };
            invoiceDateStack.Children.Add(invoiceDateCaption);
            Label invoiceDateValue = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Black,
            };
            // The converter runs first and StringFormat is then applied to its result. The date is
            // shown as two-digit day, two-digit month and four-digit year, joined by dashes.
            invoiceDateValue.SetBinding(Label.TextProperty, new Binding() { Path = "Date", Converter = Application.Current.Resources["UtcToLocalDateTimeConverter"] as IValueConverter, StringFormat = "{0:dd-MM-yyyy}" });
            invoiceDateStack.Children.Add(invoiceDateValue);
            leftStack.Children.Add(invoiceDateStack);

            StackLayout dueDateStack = new StackLayout()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"],
            };
            Label dueDateCaption = new Label()
            {
                MinimumWidthRequest = 140,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                Text = "Due Date:",
                TextColor = Color.Green,
            };
            dueDateStack.Children.Add(dueDateCaption);
            Label dueDateValue = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Black,
            };
            // This uses the same converter and format as the invoice date, so both dates on the
            // card read alike.
            dueDateValue.SetBinding(Label.TextProperty, new Binding() { Path = "DueDate", Converter = Application.Current.Resources["UtcToLocalDateTimeConverter"] as IValueConverter, StringFormat = "{0:dd-MM-yyyy}" });
            dueDateStack.Children.Add(dueDateValue);
            leftStack.Children.Add(dueDateStack);

            leftGrid.Children.Add(leftStack, 0, 0);
            columnsGrid.Children.Add(leftGrid, 0, 0);

            #endregion Left side

            #region Right side

            // End and Start push the right-hand block to the right edge and the top of its column,
            // instead of centring it as the left side does.
            Grid rightGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
            };

            StackLayout rightStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };

            // The 5-unit top padding moves the number-and-status line down slightly.
            StackLayout numberStack = new StackLayout()
            {
                Padding = new Thickness(0, 5, 0, 0),
                Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
            };
            Label numberValue = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Black,
            };
            numberValue.SetBinding(Label.TextProperty, "Number");
            numberStack.Children.Add(numberValue);
            Label numberSeparator = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                Text = " - ",
                TextColor = Color.Black,
            };
            numberStack.Children.Add(numberSeparator);
            Label statusValue = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.OrangeRed,
            };
            // The Status value passes through EnumDescriptionConverter before display. It is shown
            // in orange-red after the number and a literal " - " separator, all in one row.
            statusValue.SetBinding(Label.TextProperty, new Binding() { Path = "Status", Converter = Application.Current.Resources["EnumDescriptionConverter"] as IValueConverter });
            numberStack.Children.Add(statusValue);
            rightStack.Children.Add(numberStack);

            StackLayout netStack = new StackLayout()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
                Spacing = 3,
            };
            Label netCaption = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Green,
                Text = "Net:",
                VerticalTextAlignment = TextAlignment.End,
            };
            netStack.Children.Add(netCaption);
            Label netCurrency = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                TextColor = Color.Black,
            };
            // The currency label is bound to the invoice's Currency through
            // LocalCurrencyConverter. The balance row binds it again the same way, so both amounts
            // carry the same currency.
            netCurrency.SetBinding(Label.TextProperty, new Binding() { Path = "Currency", Converter = Application.Current.Resources["LocalCurrencyConverter"] as IValueConverter });
            netStack.Children.Add(netCurrency);
            Label netAmount = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                TextColor = Color.Black,
            };
            LorroTix.Behaviors.DecimalFormatBehavior netFormat = new LorroTix.Behaviors.DecimalFormatBehavior();
            // This label has no Text binding of its own. NetAmount passes through DecimalConverter
            // into the Text property of the DecimalFormatBehavior attached to it.
            netFormat.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding() { Path = "NetAmount", Converter = Application.Current.Resources["DecimalConverter"] as IValueConverter });
            netAmount.Behaviors.Add(netFormat);
            netStack.Children.Add(netAmount);
            rightStack.Children.Add(netStack);

            StackLayout balanceStack = new StackLayout()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
                Spacing = 3,
            };
            // The balance row uses the smaller LableFont and orange text, so it reads as secondary
            // to the net row above it.
            Label balanceCaption = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Green,
                Text = "Bal:",
            };
            balanceStack.Children.Add(balanceCaption);
            Label balanceCurrency = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Orange,
            };
            balanceCurrency.SetBinding(Label.TextProperty, new Binding() { Path = "Currency", Converter = Application.Current.Resources["LocalCurrencyConverter"] as IValueConverter });
            balanceStack.Children.Add(balanceCurrency);
            Label balanceAmount = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                TextColor = Color.Orange,
            };
            LorroTix.Behaviors.DecimalFormatBehavior balanceFormat = new LorroTix.Behaviors.DecimalFormatBehavior();
            // BalanceAmount is bound in the same way as NetAmount, through DecimalConverter into a
            // separate behavior instance. Each label needs its own behavior object.
            balanceFormat.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding() { Path = "BalanceAmount", Converter = Application.Current.Resources["DecimalConverter"] as IValueConverter });
            balanceAmount.Behaviors.Add(balanceFormat);
            balanceStack.Children.Add(balanceAmount);
            rightStack.Children.Add(balanceStack);

            rightGrid.Children.Add(rightStack);
            // The right-hand block goes into column 1, row 0, beside the left block in column 0.
            columnsGrid.Children.Add(rightGrid, 1, 0);

            #endregion Right side

            frameGrid.Children.Add(columnsGrid);
            itemFrame.Content = frameGrid;
            cellGrid.Children.Add(itemFrame);
            // The view tree is attached to the cell as its View only once the whole tree is
            // complete; the cell is then returned.
            itemCell.View = cellGrid;
            return itemCell;
        }
	}
}
