/*
 * Builds a Xamarin.Forms page for entering a sale return and the summary block that shows its
 * totals. The constructor sets the page's BindingContext to a SaleReturnHomeViewModel and
 * separately creates a SaleReturnFormViewModel, whose SaleReturn object drives the gross-currency
 * caption. CreateSummaryCell assembles gross, discount, tax, round-off and net rows in code; their
 * bindings carry no Source, so they resolve against whatever BindingContext the returned cell
 * inherits. The remaining helpers build the shared pieces: amount labels, validation-aware
 * SfTextInputLayout wrappers, and event-to-command behaviors. They also look up converters,
 * checking the page's resources first and then the application's.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Shared;
using LorroTix.ViewModels;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Http;
using LorroTix.Helpers;
using LorroTix.Statics;
using LorroTix.Behaviors;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnFormView : ContentPage
	{
		public BaseFormView parentForm;
        SaleReturnHomeViewModel homeViewModel;
        /// <summary>
        /// Holds the form view model; only its SaleReturn object is read here, to source the
        /// gross-currency caption binding.
        /// </summary>
        SaleReturnFormViewModel viewModel;
        public ICommand SelectAllTextCommand { get; set; }
        /// <summary>
        /// Caption and input widths in device-independent units, pushed into each static list
        /// control or entry layout that raises the created event.
        /// </summary>
        double labelWidth = 75;
        double entryWidth = 250;
		public SaleReturnFormView ()
		{
			InitializeComponent ();

            // The page binds to the home view model, while the form view model is kept separately
            // and is not the page's BindingContext.
            BindingContext = homeViewModel = new SaleReturnHomeViewModel(this);
            viewModel = new SaleReturnFormViewModel(this);

            // The explicit Source is read once, so this caption follows
            // SelectedCustomer.CurrencyCode on the SaleReturn instance that exists now. If
            // SaleReturn is later replaced by a new object, the caption keeps tracking the old
            // one. With a code of "EUR", the caption reads "Gross (EUR):".
            CurrencyLabel.SetBinding(
                Label.TextProperty,
                new Binding()
                {
                    StringFormat = "Gross ({0}):",
                    Path = "SelectedCustomer.CurrencyCode",
                    Source = viewModel.SaleReturn,
                }
                );
        }

        /// <summary>
        /// Receives the created event from either control family. Each `as` cast yields null for
        /// the other family, so only the matching block applies the widths, and a sender of neither
        /// type is left unchanged.
        /// </summary>
        private void OnStaticControlCreated(Object sender, EventArgs e)
        {
            StaticListControlBase txt = (sender as StaticListControlBase);
            if (txt != null)
            {
                txt.labelWidth = labelWidth;
                txt.entryWidth = entryWidth;
            }
            EntryLayoutBase entry = (sender as EntryLayoutBase);
            if (entry != null)
            {
                entry.labelWidth = labelWidth;
                entry.entryWidth = entryWidth;
            }
        }

        /// <summary>
        /// Builds the totals block as a vertical stack of rows inside a frame and a grey grid.
        /// Every binding path here is relative to the cell's inherited BindingContext, which must
        /// expose SaleReturn, IsEnabled, ShowExchangeRate, SelectedCustomer, CurrencyCode and the
        /// three change commands.
        /// </summary>
        private ViewCell CreateSummaryCell()
        {
            // Gross
            var grossLabel = new Label
            {
                FontSize = 12,
                Text = "Gross: ",
                TextColor = Color.Green
            };
            Grid.SetColumn(grossLabel, 0);

            // Read-only display of the gross total, formatted through the decimal behavior rather
            // than a direct Text binding.
            var grossValueLabel = CreateAmountLabel("SaleReturn.GrossAmount", false);
            Grid.SetColumn(grossValueLabel, 1);

            var grossLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { grossLabel, grossValueLabel }
            };
            Grid.SetRow(grossLayout, 0);

            // Discount
            var discountLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontSize = 12,
                Text = "Discount: ",
                TextColor = Color.Green
            };
            Grid.SetColumn(discountLabel, 0);

            var percentEntry = new Entry
            {
                Margin = new Thickness(7, 0, 0, 0),
                BackgroundColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Percent",
                PlaceholderColor = Color.Black,
                TextColor = Color.Black,
                WidthRequest = 80
            };
            // Binding IsEnabled to the context lets the view model lock the discount input, for
            // example when the return is read-only.
            percentEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            percentEntry.SetBinding(Entry.TextProperty, new Binding("SaleReturn.DiscountPercent", BindingMode.TwoWay, GetConverter("DecimalConverter")));
            // The percent command fires on every TextChanged, so the discount reacts on each
            // keystroke. The amount and round-off entries instead wait for Unfocused.
            percentEntry.Behaviors.Add(CreateEventToCommandBehavior("PercentChangeCommand", "TextChanged"));

            // The wrapper binds its error text to the DiscountPercent entry of
            // SaleReturn.ValidationErrors. ContainerType None with no reserved assistive space
            // keeps this input compact beside the amount box.
            var percentInputLayout = CreateInputLayout("DiscountPercent");
            percentInputLayout.Margin = new Thickness(0, 0, 0, 0);
            percentInputLayout.ContainerType = ContainerType.None;
            percentInputLayout.FocusedColor = Color.FromHex("#0450C2");
            percentInputLayout.OutlineCornerRadius = 4;
            percentInputLayout.ReserveSpaceForAssistiveLabels = false;
            percentInputLayout.InputView = percentEntry;

            var amountEntry = new Entry
            {
                Margin = new Thickness(0, 0, -15, 0),
                BackgroundColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Amount",
                PlaceholderColor = Color.Black,
                TextColor = Color.Black,
                WidthRequest = 83
            };
            amountEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            amountEntry.SetBinding(Entry.TextProperty, new Binding("SaleReturn.DiscountAmount", BindingMode.TwoWay, GetConverter("DecimalConverter")));
            // Firing AmountChangeCommand only on Unfocused means the command sees the finished
            // amount rather than partial text while the user types.
            amountEntry.Behaviors.Add(CreateEventToCommandBehavior("AmountChangeCommand", "Unfocused"));

            var amountInputLayout = CreateInputLayout("DiscountAmount");
            amountInputLayout.FocusedColor = Color.Red;
            amountInputLayout.InputView = amountEntry;

            var discountInputsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { percentInputLayout, amountInputLayout }
            };
            Grid.SetColumn(discountInputsLayout, 1);

            // The negative top margin pulls the discount row up to offset the extra height of the
            // input layouts inside it.
            var discountLayout = new StackLayout
            {
                Margin = new Thickness(0, -7, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { discountLabel, discountInputsLayout }
            };
            Grid.SetRow(discountLayout, 1);

            // Tax
            var taxLabel = new Label
            {
                FontSize = 12,
                Text = "Tax: ",
                TextColor = Color.Green
            };
            Grid.SetColumn(taxLabel, 0);

            var taxValueLabel = CreateAmountLabel("SaleReturn.TaxAmount", false);
            Grid.SetColumn(taxValueLabel, 1);

            var taxLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { taxLabel, taxValueLabel }
            };
            Grid.SetRow(taxLayout, 2);

            // An empty stack that acts as a spacer between the tax row and the round-off row.
            var emptyLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(emptyLayout, 3);

            // Round off
            var roundOffLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontSize = 12,
                Text = "Round Off: ",
                TextColor = Color.Green
            };
            Grid.SetColumn(roundOffLabel, 0);

            var roundOffEntry = new Entry
            {
                Margin = new Thickness(0, 0, -5, 0),
                BackgroundColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Device.RuntimePlatform == Device.Android ? Keyboard.Numeric : Keyboard.Default,
                Placeholder = "Round Off",
                PlaceholderColor = Color.DarkGray,
                TextColor = Color.Black,
                WidthRequest = 170
            };
            // Two-way binding through DecimalConverter writes the typed round-off back to
            // ManualRoundOff. The keyboard above is numeric only on Android; other platforms get
            // the default keyboard.
            roundOffEntry.SetBinding(Entry.TextProperty, new Binding("SaleReturn.ManualRoundOff", BindingMode.TwoWay, GetConverter("DecimalConverter")));
            roundOffEntry.Behaviors.Add(CreateEventToCommandBehavior("RoundOffChangeCommand", "Unfocused"));

            var roundOffInputLayout = CreateInputLayout("ManualRoundOff");
            roundOffInputLayout.FocusedColor = Color.Red;
            roundOffInputLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            roundOffInputLayout.InputView = roundOffEntry;

            var roundOffInputsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { roundOffInputLayout }
            };
            Grid.SetColumn(roundOffInputsLayout, 1);
            // Enabling is bound on the surrounding stack rather than on the entry, so disabling
            // the context disables the whole round-off input.
            roundOffInputsLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

            var roundOffLayout = new StackLayout
            {
                Margin = new Thickness(0, -4, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { roundOffLabel, roundOffInputsLayout }
            };
            Grid.SetRow(roundOffLayout, 4);

            // Net in foreign currency
            var foreignNetLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.Green
            };
            // This caption reads SelectedCustomer.CurrencyCode, whereas the net caption below
            // reads CurrencyCode directly from the context.
            foreignNetLabel.SetBinding(Label.TextProperty, new Binding("SelectedCustomer.CurrencyCode", stringFormat: "Net ({0}):"));

            var foreignNetValueLabel = CreateAmountLabel("SaleReturn.NetInForgienCurrency", false);

            var foreignNetLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { foreignNetLabel, foreignNetValueLabel }
            };
            // The foreign-currency net row and the separator are shown only while ShowExchangeRate
            // is true. When it is false, the block goes straight from round-off to net.
            foreignNetLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));

            var separator = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 162,
                Color = Color.DarkGray
            };
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));

            var separatorLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { separator }
            };

            // Net
            var netLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.Green
            };
            Grid.SetColumn(netLabel, 0);
            netLabel.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));

            // The only bold amount, marking the net total as the final figure.
            var netValueLabel = CreateAmountLabel("SaleReturn.NetAmount", true);
            Grid.SetColumn(netValueLabel, 1);

            var netInputLayout = CreateInputLayout("NetAmount");
            netInputLayout.FocusedColor = Color.Red;
            netInputLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            // A label is used as the InputView so the NetAmount validation error can appear
            // beneath a value the user cannot edit.
            netInputLayout.InputView = netValueLabel;

            var netLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { netLabel, netInputLayout }
            };

            // The order of the children sets the on-screen order: gross, discount, tax, spacer,
            // round-off, foreign net, separator, net.
            var summaryLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    grossLayout,
                    discountLayout,
                    taxLayout,
                    emptyLayout,
                    roundOffLayout,
                    foreignNetLayout,
                    separatorLayout,
                    netLayout
                }
            };

            // A single star-sized row and column, so the stack fills the padded grid that is
            // pinned to the bottom-right.
            var summaryGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            summaryGrid.Children.Add(summaryLayout);

            var summaryFrame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = summaryGrid
            };

            var containerGrid = new Grid
            {
                Margin = new Thickness(0, 13, 0, 0),
                BackgroundColor = Color.FromHex("#F0F0F0"),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            containerGrid.Children.Add(summaryFrame);

            // The block is returned as a ViewCell so it can be placed in a table or list.
            return new ViewCell { View = containerGrid };
        }

        /// <summary>
        /// Label text is not bound directly. A DecimalFormatBehavior receives the value through a
        /// two-way binding and DecimalConverter, and it is attached to the label.
        /// </summary>
        private Label CreateAmountLabel(string path, bool bold)
        {
            var label = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            if (bold)
                label.FontAttributes = FontAttributes.Bold;

            var behavior = new DecimalFormatBehavior();
            behavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding(path, BindingMode.TwoWay, GetConverter("DecimalConverter")));
            label.Behaviors.Add(behavior);
            return label;
        }

        /// <summary>
        /// Wraps an input in a white container whose error state comes from the sale return's
        /// per-property validation errors.
        /// </summary>
        private SfTextInputLayout CreateInputLayout(string validatedProperty)
        {
            var inputLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                ErrorColor = Color.Red
            };
            // Builds an indexer path; for "DiscountAmount" it becomes
            // "SaleReturn.ValidationErrors[DiscountAmount]".
            string path = "SaleReturn.ValidationErrors[" + validatedProperty + "]";
            // The same path feeds two converters: one yields the first error message, and the
            // other yields the flag that switches the layout into its red error state.
            inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding(path, converter: GetConverter("FirstValidationErrorConverter")));
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding(path, converter: GetConverter("ValidPropertyConverter")));
            return inputLayout;
        }

        /// <summary>
        /// Binds the behavior's command to a path on the context and sets the event name as a fixed
        /// value, so the named event runs the view-model command.
        /// </summary>
        private EventToCommandBehavior CreateEventToCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            return behavior;
        }

        /// <summary>
        /// Page-level resources take precedence over application-wide ones with the same key.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            // TryGetValue avoids an exception when the key is absent from the page. A resource of
            // another type comes back as null, and a binding with a null converter passes values
            // through unconverted.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value as IValueConverter;
            // Falls back to the application dictionary, whose indexer throws KeyNotFoundException
            // if the key is absent there too.
            return Application.Current.Resources[key] as IValueConverter;
        }
	}
}
