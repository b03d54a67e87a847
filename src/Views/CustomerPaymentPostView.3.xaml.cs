/*
 * Builds a customer payment entry form. The page constructor loads its XAML and gives each page a
 * new CustomerPaymentPostViewModel as binding context. The nested PaymentFormTemplate builds the
 * form in code: customer, series and number, date, reference, master group, currency, exchange
 * rate, comments, attachments and a payment detail button. Every control binds by path to the
 * binding context it ends up with, and some raise view-model commands through event behaviors.
 * Small helpers register element names, wire validation errors and look up styles and converters,
 * checking root's resources before the application's.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;

using Newtonsoft.Json;

using LorroTix.Behaviors;
using LorroTix.Helpers;
using LorroTix.Services;
using LorroTix.Data;
using LorroTix.Extensions;
using LorroTix.ViewModels;

using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerPaymentPostView : ContentPage
	{
        #region Constructor
        /// <summary>
        /// Each page instance gets its own view model, so no form state is shared between two open
        /// payment pages.
        /// </summary>
        public CustomerPaymentPostView()
		{
			InitializeComponent();
			BindingContext = new CustomerPaymentPostViewModel();

		}

        #endregion

        private sealed partial class PaymentFormTemplate
        {
            /// <summary>
            /// Each call builds a fresh, independent tree and returns its ScrollView as object.
            /// Because each call also creates its own name scope, two instances can both register
            /// "number" or "comments" without a duplicate-name conflict.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ScrollView();
                var contentGrid = new Grid { BackgroundColor = Color.White };
                var formLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // The scope is attached to the outermost element, so every name registered below
                // can be resolved from the returned ScrollView.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(scrollView, nameScope);

                // Hidden payment id
                var idEntry = new Entry { IsVisible = false };
                idEntry.SetBinding(Entry.TextProperty, "CustomerPayment.Id");
                formLayout.Children.Add(idEntry);

                // Customer
                var customerLayout = new StackLayout();

                // The customer picker is not wrapped in an SfTextInputLayout, so its validation
                // error is shown by a separate label below it instead of through BindValidation.
                var autoComplete = new SfAutoComplete();
                RegisterName(nameScope, "autoComplete", autoComplete);
                autoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "CustomerList");
                autoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40d);
                autoComplete.SetBinding(VisualElement.IsEnabledProperty, "IsCustomerEnabled");
                autoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
                // The two-way binding writes the picked customer back to SelectedCustomer. The two
                // behaviors below also send SelectionChanged and ValueChanged to separate
                // view-model commands.
                autoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedCustomer", BindingMode.TwoWay);
                autoComplete.Style = StyleResource("SfAutoCompleteStyle");
                autoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Customer");
                autoComplete.Behaviors.Add(CommandBehavior("SelectionChanged", "CustomerChangeCommand"));
                autoComplete.Behaviors.Add(CommandBehavior("ValueChanged", "CustomerValueCommand"));
                // The item template gets the same root, so its style and converter lookups use the
                // same page-then-application order as this form.
                var customerItemTemplate = new CustomerItemTemplate { root = root };
                autoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, new DataTemplate(customerItemTemplate.LoadDataTemplate));
                customerLayout.Children.Add(autoComplete);

                var customerErrorLabel = new Label { FontSize = 12 };
                // The same ValidationErrors entry drives two bindings. One converter decides
                // whether the label shows at all, the other picks the text. The key in brackets,
                // CustomerId, selects the entry.
                customerErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "CustomerPayment.ValidationErrors[CustomerId]", converter: Converter("ValidPropertyConverter"));
                customerErrorLabel.Style = StyleResource("AutoCompleteValidationStyle");
                customerErrorLabel.SetBinding(Label.TextProperty, "CustomerPayment.ValidationErrors[CustomerId]", converter: Converter("FirstValidationErrorConverter"));
                customerErrorLabel.TextColor = Color.Red;
                customerLayout.Children.Add(customerErrorLabel);

                formLayout.Children.Add(customerLayout);

                // Series and number
                var seriesNumberGrid = new Grid { RowSpacing = 0 };
                // Star widths split the row in a 35:65 ratio. For example, 300 units of width left
                // after column spacing gives 105 to series and 195 to number.
                seriesNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
                seriesNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });

                var seriesGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(seriesGrid, 0);
                Grid.SetColumn(seriesGrid, 0);

                var seriesInputLayout = new SfTextInputLayout();
                seriesInputLayout.SetValue(SfTextInputLayout.HintProperty, "Series");
                // Unlike the other input layouts, this one is fixed as enabled and is not bound to
                // IsEnabled.
                seriesInputLayout.SetValue(SfTextInputLayout.IsEnabledProperty, true);
                seriesInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var seriesComboBox = new SfComboBox();
                seriesComboBox.SetBinding(SfComboBox.DataSourceProperty, "SeriesList");
                seriesComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedSeries", BindingMode.TwoWay);
                seriesComboBox.Style = StyleResource("SfComboBoxStyle");
                // Two paths feed this combo box: the selected item comes from SelectedSeries,
                // while the shown text follows CustomerPayment.Series.
                seriesComboBox.SetBinding(SfComboBox.TextProperty, "CustomerPayment.Series");
                seriesComboBox.Behaviors.Add(CommandBehavior("SelectionChanged", "SeriesChangeCommand"));

                seriesInputLayout.SetValue(SfTextInputLayout.InputViewProperty, seriesComboBox);
                seriesGrid.Children.Add(seriesInputLayout);
                seriesNumberGrid.Children.Add(seriesGrid);

                var numberGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(numberGrid, 0);
                Grid.SetColumn(numberGrid, 1);

                var numberInputLayout = new SfTextInputLayout();
                // This resolves to the path CustomerPayment.ValidationErrors[Number], which is
                // shared by the error text and the error flag.
                BindValidation(numberInputLayout, "Number");
                numberInputLayout.SetValue(SfTextInputLayout.HintProperty, "Auto Generated Number");
                numberInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                numberInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var numberEntry = new Entry();
                RegisterName(nameScope, "number", numberEntry);
                numberEntry.Style = StyleResource("EntryStyle");
                numberEntry.SetBinding(Entry.TextProperty, "CustomerPayment.Number", BindingMode.TwoWay);

                numberInputLayout.SetValue(SfTextInputLayout.InputViewProperty, numberEntry);
                numberGrid.Children.Add(numberInputLayout);
                seriesNumberGrid.Children.Add(numberGrid);

                formLayout.Children.Add(seriesNumberGrid);

                // Date
                var dateInputLayout = new SfTextInputLayout();
                BindValidation(dateInputLayout, "Date");
                dateInputLayout.SetValue(SfTextInputLayout.HintProperty, "Date");
                dateInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                dateInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var datePicker = new DatePicker();
                // A two-way binding passes the value through the converter in both directions, so
                // a date picked by the user goes back through the converter's reverse conversion
                // before it reaches CustomerPayment.Date.
                datePicker.SetBinding(DatePicker.DateProperty, "CustomerPayment.Date", BindingMode.TwoWay, Converter("UtcToLocalDateTimeConverter"));
                datePicker.Style = StyleResource("NullableDatePicker");
                datePicker.TextColor = Color.Black;

                dateInputLayout.SetValue(SfTextInputLayout.InputViewProperty, datePicker);
                formLayout.Children.Add(dateInputLayout);

                // Reference
                var referenceInputLayout = new SfTextInputLayout();
                BindValidation(referenceInputLayout, "Reference");
                referenceInputLayout.SetValue(SfTextInputLayout.HintProperty, "Reference");
                referenceInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                referenceInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var referenceEntry = new Entry();
                RegisterName(nameScope, "reference", referenceEntry);
                referenceEntry.Style = StyleResource("EntryStyle");
                referenceEntry.SetBinding(Entry.TextProperty, "CustomerPayment.Reference", BindingMode.TwoWay);

                referenceInputLayout.SetValue(SfTextInputLayout.InputViewProperty, referenceEntry);
                formLayout.Children.Add(referenceInputLayout);

                // Master group
                var masterGroupInputLayout = new SfTextInputLayout();
                // The hint text comes from the view model rather than being fixed like the other
                // hints.
                masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
                masterGroupInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                // The layout and the combo box inside it both bind visibility to
                // MasterGroupEnable, so each hides on its own binding.
                masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                masterGroupInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var masterGroupComboBox = new SfComboBox();
                RegisterName(nameScope, "comboBox3", masterGroupComboBox);
                masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
                masterGroupComboBox.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
                masterGroupComboBox.Style = StyleResource("SfComboBoxStyle");
                masterGroupComboBox.Behaviors.Add(CommandBehavior("SelectionChanged", "MasterGroupChangeCommand"));

                masterGroupInputLayout.SetValue(SfTextInputLayout.InputViewProperty, masterGroupComboBox);
                formLayout.Children.Add(masterGroupInputLayout);

                var masterGroupErrorLabel = new Label { FontSize = 12 };
                // Master group errors come from dedicated view-model properties, not from the
                // ValidationErrors lookup used by the other fields.
                masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
                masterGroupErrorLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
                masterGroupErrorLabel.TextColor = Color.Red;
                formLayout.Children.Add(masterGroupErrorLabel);

                // Currency
                var currencyInputLayout = new SfTextInputLayout();
                currencyInputLayout.SetValue(SfTextInputLayout.HintProperty, "Currency");
                // Currency cannot be edited in either the layout or the combo box. The selected
                // item is still bound two-way, so the view model can set what it shows.
                currencyInputLayout.SetValue(SfTextInputLayout.IsEnabledProperty, false);
                currencyInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var currencyComboBox = new SfComboBox();
                currencyComboBox.SetBinding(SfComboBox.DataSourceProperty, "CurrencyList");
                currencyComboBox.IsEnabled = false;
                currencyComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedCurrency", BindingMode.TwoWay);
                currencyComboBox.Style = StyleResource("SfComboBoxStyle");

                currencyInputLayout.SetValue(SfTextInputLayout.InputViewProperty, currencyComboBox);
                formLayout.Children.Add(currencyInputLayout);

                // Exchange rate
                var exchangeRateLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var exchangeRateInputLayout = new SfTextInputLayout();
                BindValidation(exchangeRateInputLayout, "ExchangeRate");
                exchangeRateInputLayout.SetValue(SfTextInputLayout.HintProperty, "Exchange Rate");
                exchangeRateInputLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                exchangeRateInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                exchangeRateInputLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowExchangeRate");
                exchangeRateInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                // MaxLength counts every character, separators included. For example, "1234.5678"
                // uses all 9.
                var exchangeRateEntry = new Entry
                {
                    Keyboard = Keyboard.Numeric,
                    MaxLength = 9
                };
                RegisterName(nameScope, "ExchangeRate", exchangeRateEntry);
                exchangeRateEntry.Style = StyleResource("EntryStyle");
                // The converter sits between the entry's text and the stored exchange rate in both
                // directions.
                exchangeRateEntry.SetBinding(Entry.TextProperty, "CustomerPayment.ExchangeRate", BindingMode.TwoWay, Converter("DecimalConverter"));
                // The command runs when the entry loses focus, not on every keystroke, so anything
                // it does with the rate waits until the user leaves the field.
                exchangeRateEntry.Behaviors.Add(CommandBehavior("Unfocused", "ExchangeRateChangeCommand"));

                exchangeRateInputLayout.SetValue(SfTextInputLayout.InputViewProperty, exchangeRateEntry);
                exchangeRateLayout.Children.Add(exchangeRateInputLayout);

                // Shares ShowExchangeRate with the input layout, so the message label appears and
                // hides together with the rate field.
                var exchangeRateMessageLabel = new Label { Margin = new Thickness(5, 20, 5, 5) };
                exchangeRateMessageLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowExchangeRate");
                exchangeRateMessageLabel.Style = StyleResource("HeadingLableFont");
                exchangeRateMessageLabel.SetBinding(Label.TextProperty, "CustomerPayment.ExchangeRateMessage");
                exchangeRateMessageLabel.TextColor = Color.FromHex("#5DE191");
                exchangeRateLayout.Children.Add(exchangeRateMessageLabel);

                formLayout.Children.Add(exchangeRateLayout);

                // Comments
                var commentsInputLayout = new SfTextInputLayout { Margin = new Thickness(0, -3, 0, 10) };
                BindValidation(commentsInputLayout, "Comments");
                commentsInputLayout.SetValue(SfTextInputLayout.HintProperty, "Comments");
                commentsInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                commentsInputLayout.Style = StyleResource("sftextInputLayoutStyle");

                var commentsEditor = new Editor();
                RegisterName(nameScope, "comments", commentsEditor);
                commentsEditor.Style = StyleResource("Editor");
                commentsEditor.SetBinding(Editor.TextProperty, "CustomerPayment.Comments", BindingMode.TwoWay);

                commentsInputLayout.SetValue(SfTextInputLayout.InputViewProperty, commentsEditor);
                formLayout.Children.Add(commentsInputLayout);

                // Attachments
                var takePhotoButton = new SfButton { Margin = new Thickness(0, 0, 0, 5) };
                RegisterName(nameScope, "takePhoto", takePhotoButton);
                // Tapping runs whatever command the binding context exposes as TakeAttachment. No
                // click handler is attached here.
                takePhotoButton.SetBinding(SfButton.CommandProperty, "TakeAttachment");
                takePhotoButton.Style = StyleResource("SfButton");
                takePhotoButton.SetValue(SfButton.TextProperty, "Upload Attachment");
                formLayout.Children.Add(takePhotoButton);

                var attachmentLayout = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 5),
                    Padding = new Thickness(0, 4, 0, 0)
                };

                var attachmentListView = new SfListView();
                RegisterName(nameScope, "attachmentListView", attachmentListView);
                // The list height comes from a bound view-model property named Height, not from
                // its content.
                attachmentListView.SetBinding(VisualElement.HeightRequestProperty, "Height");
                attachmentListView.SetBinding(SfListView.IsScrollBarVisibleProperty, "ShowAttachmentScroll", BindingMode.TwoWay);
                attachmentListView.SetBinding(SfListView.ItemsSourceProperty, "CustomerPayment.Attachments");
                // Multiple selection lets more than one attachment be selected at once.
                attachmentListView.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Multiple);
                // Like the customer item template, this gets root so its resource lookups follow
                // the same order.
                var attachmentItemTemplate = new AttachmentItemTemplate { root = root };
                attachmentListView.SetValue(SfListView.ItemTemplateProperty, new DataTemplate(attachmentItemTemplate.LoadDataTemplate));

                attachmentLayout.Children.Add(attachmentListView);
                formLayout.Children.Add(attachmentLayout);

                // Payment detail
                var detailButton = new SfButton { Margin = new Thickness(0, -5, 0, 5) };
                // Enabled state and visibility both follow IsEnabled, so whenever the form is
                // disabled the button is hidden, not just greyed out.
                detailButton.SetBinding(SfButton.BorderColorProperty, "CustomerPaymentDetailButtonBorderColor", BindingMode.TwoWay);
                detailButton.SetBinding(SfButton.CommandProperty, "CustomerPaymentDetailCommand");
                detailButton.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                detailButton.SetBinding(VisualElement.IsVisibleProperty, "IsEnabled");
                detailButton.Style = StyleResource("SfDetailButton");
                detailButton.SetValue(SfButton.TextProperty, "Add Payment Detail");
                formLayout.Children.Add(detailButton);

                // The final tree is ScrollView, then a white Grid, then the vertical StackLayout
                // that holds every field in the order it was added.
                contentGrid.Children.Add(formLayout);
                scrollView.Content = contentGrid;
                return scrollView;
            }

            /// <summary>
            /// Points the layout's error text and error flag at the same
            /// CustomerPayment.ValidationErrors entry keyed by fieldName. For "Date" the path
            /// becomes CustomerPayment.ValidationErrors[Date]. The two converters turn that entry
            /// into a message and a flag.
            /// </summary>
            private void BindValidation(SfTextInputLayout inputLayout, string fieldName)
            {
                string path = "CustomerPayment.ValidationErrors[" + fieldName + "]";
                inputLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
                inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, path, converter: Converter("FirstValidationErrorConverter"));
                inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, path, converter: Converter("ValidPropertyConverter"));
            }

            /// <summary>
            /// The command is bound by path, so it resolves against the behavior's binding context.
            /// The event name is a fixed string that the behavior uses to pick which event to
            /// listen to.
            /// </summary>
            private static EventToCommandBehavior CommandBehavior(string eventName, string commandPath)
            {
                var behavior = new EventToCommandBehavior();
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
                behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
                return behavior;
            }

            /// <summary>
            /// Registering the same name twice in one scope makes NameScope.RegisterName throw.
            /// StyleId is only filled in when nothing has set it, so an existing value is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// A resource stored under this key that is not a Style fails the cast here with an
            /// exception, not later when the style is applied.
            /// </summary>
            private Style StyleResource(string key)
            {
                return (Style)Resource(key);
            }

            /// <summary>
            /// The cast means the key must name an IValueConverter resource. Any other type throws
            /// here.
            /// </summary>
            private IValueConverter Converter(string key)
            {
                return (IValueConverter)Resource(key);
            }

            /// <summary>
            /// Lookup order is root's own resources first, when root is set, then the
            /// application's. A key found in neither place makes the application dictionary's
            /// indexer throw instead of returning null.
            /// </summary>
            private object Resource(string key)
            {
                if (root != null && root.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }

    }
}
