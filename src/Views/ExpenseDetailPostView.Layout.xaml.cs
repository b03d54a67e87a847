/*
 * Builds the expense-detail form in code: every field binds to view-model properties by path,
 * selection changes raise commands through behaviors, and styles and converters are looked up by
 * key before each control is added to a scrolling stack.
 */
using System;
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class ExpenseDetailPostView : ContentPage
    {
        private SfAutoComplete autoCompleteLableFont;
        private SfButton SfAddSaleTaxButton;
        private SfComboBox comboBox3;
        private SfComboBox comboBox4;
        private SfPopupLayout AccountTaxesPopupLayout;

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application resources. A
        /// key missing from both, or a value of another type, throws.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Creates the tax popup layout before the tax button, because the button passes it as the
        /// parameter to its add-tax command.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(TitleProperty, new Binding("PageTitle"));

            var saveItem = new ToolbarItem { Text = "Save" };
            saveItem.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand"));
            if (Device.RuntimePlatform == Device.UWP)
            {
                saveItem.SetValue(MenuItem.IconProperty, (FileImageSource)"save.png");
            }
            ToolbarItems.Add(saveItem);

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 15, 0, 0),
                BackgroundColor = Color.White,
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var mainLayout = new StackLayout { Margin = new Thickness(10) };

            var idEntry = new Entry { IsVisible = false };
            idEntry.SetBinding(Entry.TextProperty, new Binding("ExpenseDetail.Id"));
            mainLayout.Children.Add(idEntry);

            var accountLayout = new StackLayout();

            autoCompleteLableFont = new SfAutoComplete
            {
                DropDownItemHeight = 40,
                MaximumDropDownHeight = 150,
                Style = FindResource<Style>("SfAutoCompleteStyle"),
                Watermark = "Expense Account",
                DisplayMemberPath = "Name",
                ItemTemplate = CreateNameItemTemplate()
            };
            autoCompleteLableFont.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("AccountList"));
            autoCompleteLableFont.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedAccount", BindingMode.TwoWay));
            var accountChangeBehavior = new EventToCommandBehavior();
            accountChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ExpenseAccountChangeCommand"));
            accountChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            autoCompleteLableFont.Behaviors.Add(accountChangeBehavior);
            accountLayout.Children.Add(autoCompleteLableFont);

            var accountErrorLabel = new Label
            {
                FontSize = 12,
                Style = FindResource<Style>("AutoCompleteValidationStyle"),
                TextColor = Color.Red
            };
            accountErrorLabel.SetBinding(IsVisibleProperty, new Binding("ExpenseDetail.ValidationErrors[AccountId]", converter: FindResource<IValueConverter>("ValidPropertyConverter")));
            accountErrorLabel.SetBinding(Label.TextProperty, new Binding("ExpenseDetail.ValidationErrors[AccountId]", converter: FindResource<IValueConverter>("FirstValidationErrorConverter")));
            accountLayout.Children.Add(accountErrorLabel);
            mainLayout.Children.Add(accountLayout);

            var descriptionLayout = new SfTextInputLayout
            {
                ErrorColor = Color.Red,
                Hint = "Description",
                Style = FindResource<Style>("sftextInputLayoutStyle")
            };
            descriptionLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("Expense.ValidationErrors[Description]", converter: FindResource<IValueConverter>("FirstValidationErrorConverter")));
            descriptionLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("Expense.ValidationErrors[Description]", converter: FindResource<IValueConverter>("ValidPropertyConverter")));
            var descriptionEditor = new Editor { Style = FindResource<Style>("Editor") };
            descriptionEditor.SetBinding(Editor.TextProperty, new Binding("ExpenseDetail.Description", BindingMode.TwoWay));
            descriptionLayout.InputView = descriptionEditor;
            mainLayout.Children.Add(descriptionLayout);

            var grossAmountLayout = new SfTextInputLayout
            {
                ErrorColor = Color.Red,
                Hint = "Gross Amount",
                Style = FindResource<Style>("sftextInputLayoutStyle")
            };
            grossAmountLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("ExpenseDetail.ValidationErrors[GrossAmount]", converter: FindResource<IValueConverter>("FirstValidationErrorConverter")));
            grossAmountLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("ExpenseDetail.ValidationErrors[GrossAmount]", converter: FindResource<IValueConverter>("ValidPropertyConverter")));
            var grossAmountEntry = new Entry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 12,
                Style = FindResource<Style>("EntryStyle")
            };
            grossAmountEntry.SetBinding(Entry.TextProperty, new Binding("ExpenseDetail.GrossAmount", BindingMode.TwoWay, FindResource<IValueConverter>("DecimalConverter")));
            grossAmountLayout.InputView = grossAmountEntry;
            mainLayout.Children.Add(grossAmountLayout);

            AccountTaxesPopupLayout = new SfPopupLayout();

            SfAddSaleTaxButton = new SfButton { Style = FindResource<Style>("SfDetailButton") };
            SfAddSaleTaxButton.SetBinding(SfButton.BackgroundColorProperty, new Binding("TaxButtonColor", BindingMode.TwoWay));
            SfAddSaleTaxButton.SetBinding(SfButton.CommandProperty, new Binding("OnAddAccountTaxPopupCommand"));
            SfAddSaleTaxButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: AccountTaxesPopupLayout));
            SfAddSaleTaxButton.SetBinding(SfButton.TextProperty, new Binding("TaxTitle", BindingMode.TwoWay));
            mainLayout.Children.Add(SfAddSaleTaxButton);

            var groupALayout = new SfTextInputLayout
            {
                IsEnabled = true,
                Style = FindResource<Style>("sftextInputLayoutStyle")
            };
            groupALayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("DetailGroupACaption", stringFormat: "{0}"));
            groupALayout.SetBinding(IsVisibleProperty, new Binding("DetailGroupAEnable"));
            comboBox3 = new SfComboBox
            {
                IsEnabled = true,
                DisplayMemberPath = "Name",
                MaximumDropDownHeight = 150,
                Style = FindResource<Style>("SfComboBoxStyle")
            };
            comboBox3.SetBinding(SfComboBox.DataSourceProperty, new Binding("DetailGroupAList"));
            comboBox3.SetBinding(IsVisibleProperty, new Binding("DetailGroupAEnable"));
            comboBox3.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedDetailGroupA", BindingMode.TwoWay));
            var groupAChangeBehavior = new EventToCommandBehavior();
            groupAChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("DetailAGroupChangeCommand"));
            groupAChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            comboBox3.Behaviors.Add(groupAChangeBehavior);
            groupALayout.InputView = comboBox3;
            mainLayout.Children.Add(groupALayout);

            var groupBLayout = new SfTextInputLayout
            {
                IsEnabled = true,
                Style = FindResource<Style>("sftextInputLayoutStyle")
            };
            groupBLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("DetailGroupBCaption", stringFormat: "{0}"));
            groupBLayout.SetBinding(IsVisibleProperty, new Binding("DetailGroupBEnable"));
            comboBox4 = new SfComboBox
            {
                IsEnabled = true,
                DisplayMemberPath = "Name",
                MaximumDropDownHeight = 150,
                Style = FindResource<Style>("SfComboBoxStyle")
            };
            comboBox4.SetBinding(SfComboBox.DataSourceProperty, new Binding("DetailGroupBList"));
            comboBox4.SetBinding(IsVisibleProperty, new Binding("DetailGroupBEnable"));
            comboBox4.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedDetailGroupB", BindingMode.TwoWay));
            var groupBChangeBehavior = new EventToCommandBehavior();
            groupBChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("DetailBGroupChangeCommand"));
            groupBChangeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            comboBox4.Behaviors.Add(groupBChangeBehavior);
            groupBLayout.InputView = comboBox4;
            mainLayout.Children.Add(groupBLayout);

            var netAmountLayout = new SfTextInputLayout
            {
                Hint = "Net Amount",
                IsEnabled = false,
                Style = FindResource<Style>("sftextInputLayoutStyle")
            };
            var netAmountEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                Style = FindResource<Style>("EntryStyle")
            };
            netAmountEntry.SetBinding(Entry.TextProperty, new Binding("ExpenseDetail.GrossAmount", BindingMode.TwoWay, FindResource<IValueConverter>("DecimalConverter")));
            netAmountLayout.InputView = netAmountEntry;
            mainLayout.Children.Add(netAmountLayout);

            var taxesPopupView = new PopupView
            {
                AcceptButtonText = "OK",
                AppearanceMode = AppearanceMode.OneButton,
                DeclineButtonText = "Deny",
                HeaderHeight = 35,
                HeightRequest = 600,
                ShowCloseButton = false,
                WidthRequest = 500,
                HeaderTemplate = CreateTaxesPopupHeaderTemplate(),
                ContentTemplate = new DataTemplate(LoadTaxContentTemplate)
            };
            AccountTaxesPopupLayout.PopupView = taxesPopupView;
            mainLayout.Children.Add(AccountTaxesPopupLayout);

            scrollView.Content = mainLayout;
            Content = scrollView;
        }
    }
}
