/*
 * Builds the page's form in code as a scrollable stack of product, warehouse, batch, quantity,
 * serial, two detail-group, cost and net-amount inputs, each bound by path to the view model that
 * navigation sets as BindingContext. Selection changes and field exits fire named view model
 * commands, and each detail's ValidationErrors entries drive error visibility and text.
 */
using Xamarin.Forms;
using System.ComponentModel;
using LorroTix.ViewModels;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
    public partial class InventoryAdjustmentDetailPostView : ContentPage
    {
        InventoryAdjustmentDetailPostViewModel viewModel;

        private SfAutoComplete autoComplete;
        private SfComboBox comboBox3;
        private SfComboBox batchCombo;
        private SfComboBox comboBox4;
        private SfComboBox comboBox5;

        public InventoryAdjustmentDetailPostView()
        {
            InitializeComponent();
            // The view model, made with its services, is set as BindingContext by NavigationService.
        }

        public InventoryAdjustmentDetailPostView(string LocalId)
        {
            InitializeComponent();
            // The view model, made with its services, is set as BindingContext by NavigationService.
        }

        /// <summary>
        /// An absent resource key or a resource of another type fails page construction.
        /// </summary>
        private static T FromResources<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Binds the command by path, so it resolves to the view model command of that name.
        /// </summary>
        private static EventToCommandBehavior CommandBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            return behavior;
        }

        /// <summary>
        /// Children are added in the order they appear on screen, and Content is set only once the
        /// stack is complete.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(Page.TitleProperty, new Binding("PageTitle"));

            var saveItem = new ToolbarItem { Text = "Save" };
            saveItem.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand"));
            if (Device.RuntimePlatform == Device.UWP)
                saveItem.Icon = "save.png";
            ToolbarItems.Add(saveItem);

            var detailLayout = new StackLayout
            {
                Margin = new Thickness(10, 10, 10, 10),
                Padding = new Thickness(0, 0, 0, 2)
            };

            var idEntry = new Entry { IsVisible = false };
            idEntry.SetBinding(Entry.TextProperty, new Binding("InventoryAdjustmentDetail.Id"));
            detailLayout.Children.Add(idEntry);

            // Product
            var productLayout = new StackLayout();
            autoComplete = new SfAutoComplete();
            autoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("ProductList"));
            autoComplete.DisplayMemberPath = "Name";
            autoComplete.SetValue(SfAutoComplete.DropDownItemHeightProperty, 40d);
            autoComplete.SetValue(SfAutoComplete.MaximumDropDownHeightProperty, 150);
            autoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedProduct", BindingMode.TwoWay));
            autoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Product");
            autoComplete.Style = FromResources<Style>("SfAutoCompleteStyle");
            autoComplete.Behaviors.Add(CommandBehavior("SelectionChanged", "ProductChangeCommand"));
            autoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, CreateProductItemTemplate());
            productLayout.Children.Add(autoComplete);

            var productError = new Label { FontSize = 12 };
            productError.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[Product]", BindingMode.Default, FromResources<IValueConverter>("ValidPropertyConverter")));
            productError.Style = FromResources<Style>("AutoCompleteValidationStyle");
            productError.SetBinding(Label.TextProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[Product]", BindingMode.Default, FromResources<IValueConverter>("FirstValidationErrorConverter")));
            productError.TextColor = Color.Red;
            productLayout.Children.Add(productError);
            detailLayout.Children.Add(productLayout);

            // Warehouse
            var warehouseLayout = new SfTextInputLayout { Hint = "Warehouse" };
            warehouseLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[WarehouseId]", BindingMode.Default, FromResources<IValueConverter>("ValidPropertyConverter")));
            warehouseLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[WarehouseId]", BindingMode.Default, FromResources<IValueConverter>("FirstValidationErrorConverter")));
            warehouseLayout.ErrorColor = Color.Red;
            warehouseLayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            comboBox3 = new SfComboBox();
            comboBox3.SetBinding(SfComboBox.DataSourceProperty, new Binding("WarehouseList"));
            comboBox3.DisplayMemberPath = "Name";
            comboBox3.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedWarehouse", BindingMode.TwoWay));
            comboBox3.Style = FromResources<Style>("SfComboBoxStyle");
            comboBox3.Behaviors.Add(CommandBehavior("SelectionChanged", "WarehouseChangeCommand"));
            warehouseLayout.InputView = comboBox3;
            detailLayout.Children.Add(warehouseLayout);

            // Batch
            var batchLayout = new SfTextInputLayout { Hint = "Batch" };
            batchLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasBatch", BindingMode.TwoWay));
            batchLayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            batchCombo = new SfComboBox();
            batchCombo.SetBinding(SfComboBox.DataSourceProperty, new Binding("BatchList", BindingMode.TwoWay));
            batchCombo.DisplayMemberPath = "BatchDisplayName";
            batchCombo.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasBatch", BindingMode.TwoWay));
            batchCombo.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedBatch", BindingMode.TwoWay));
            batchCombo.Style = FromResources<Style>("SfComboBoxStyle");
            batchCombo.Behaviors.Add(CommandBehavior("SelectionChanged", "BatchChangeCommand"));
            batchLayout.InputView = batchCombo;
            detailLayout.Children.Add(batchLayout);

            // Quantity
            var quantityLayout = new SfTextInputLayout { Hint = "Quantity" };
            quantityLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[Quantity]", BindingMode.Default, FromResources<IValueConverter>("ValidPropertyConverter")));
            quantityLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[Quantity]", BindingMode.Default, FromResources<IValueConverter>("FirstValidationErrorConverter")));
            quantityLayout.ErrorColor = Color.Red;
            quantityLayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            var quantityEntry = new Entry { Style = FromResources<Style>("EntryStyle") };
            quantityEntry.SetBinding(Entry.TextProperty, new Binding("InventoryAdjustmentDetail.Quantity", BindingMode.TwoWay, FromResources<IValueConverter>("NullableDecimalConverter"), stringFormat: "{0:#,0}"));
            quantityEntry.Behaviors.Add(CommandBehavior("Unfocused", "EntryChangeCommand"));
            quantityLayout.InputView = quantityEntry;
            detailLayout.Children.Add(quantityLayout);

            // Serial numbers
            var serialButton = new SfButton { Margin = new Thickness(0, -5, 0, 5) };
            serialButton.SetBinding(SfButton.BackgroundColorProperty, new Binding("SerialNumberButtonColor"));
            serialButton.SetBinding(SfButton.CommandProperty, new Binding("AddSerialNumberCommand"));
            serialButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSerial", BindingMode.TwoWay));
            serialButton.Style = FromResources<Style>("SfDetailButton");
            serialButton.Text = "Add/Scan Serial";
            detailLayout.Children.Add(serialButton);

            // Detail group A
            var groupALayout = new SfTextInputLayout();
            groupALayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("DetailGroupACaption", stringFormat: "{0}"));
            groupALayout.IsEnabled = true;
            groupALayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("DetailGroupAEnable"));
            groupALayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            comboBox4 = new SfComboBox();
            comboBox4.SetBinding(SfComboBox.DataSourceProperty, new Binding("DetailGroupAList"));
            comboBox4.DisplayMemberPath = "Name";
            comboBox4.IsEnabled = true;
            comboBox4.SetBinding(VisualElement.IsVisibleProperty, new Binding("DetailGroupAEnable"));
            comboBox4.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedDetailGroupA", BindingMode.TwoWay));
            comboBox4.Style = FromResources<Style>("SfComboBoxStyle");
            comboBox4.Behaviors.Add(CommandBehavior("SelectionChanged", "DetailAGroupChangeCommand"));
            groupALayout.InputView = comboBox4;
            detailLayout.Children.Add(groupALayout);

            // Detail group B
            var groupBLayout = new SfTextInputLayout();
            groupBLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("DetailGroupBCaption", stringFormat: "{0}"));
            groupBLayout.IsEnabled = true;
            groupBLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("DetailGroupBEnable"));
            groupBLayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            comboBox5 = new SfComboBox();
            comboBox5.SetBinding(SfComboBox.DataSourceProperty, new Binding("DetailGroupBList"));
            comboBox5.DisplayMemberPath = "Name";
            comboBox5.IsEnabled = true;
            comboBox5.SetBinding(VisualElement.IsVisibleProperty, new Binding("DetailGroupBEnable"));
            comboBox5.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedDetailGroupB", BindingMode.TwoWay));
            comboBox5.Style = FromResources<Style>("SfComboBoxStyle");
            comboBox5.Behaviors.Add(CommandBehavior("SelectionChanged", "DetailBGroupChangeCommand"));
            groupBLayout.InputView = comboBox5;
            detailLayout.Children.Add(groupBLayout);

            // Cost
            var costLayout = new SfTextInputLayout { Hint = "Cost" };
            costLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[Cost]", BindingMode.Default, FromResources<IValueConverter>("FirstValidationErrorConverter")));
            costLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustmentDetail.ValidationErrors[Cost]", BindingMode.Default, FromResources<IValueConverter>("ValidPropertyConverter")));
            costLayout.ErrorColor = Color.Red;
            costLayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            var costEntry = new Entry { Keyboard = Keyboard.Numeric, Style = FromResources<Style>("EntryStyle") };
            costEntry.SetBinding(Entry.TextProperty, new Binding("InventoryAdjustmentDetail.Cost", BindingMode.TwoWay, FromResources<IValueConverter>("DecimalConverter")));
            costEntry.Behaviors.Add(CommandBehavior("Unfocused", "EntryChangeCommand"));
            costLayout.InputView = costEntry;
            detailLayout.Children.Add(costLayout);

            // Net amount
            var netAmountLayout = new SfTextInputLayout { Hint = "Net Amount", IsEnabled = false };
            netAmountLayout.Style = FromResources<Style>("sftextInputLayoutStyle");
            var netAmountEntry = new Entry { Style = FromResources<Style>("EntryStyle") };
            netAmountEntry.SetBinding(Entry.TextProperty, new Binding("InventoryAdjustmentDetail.NetAmount", BindingMode.TwoWay, stringFormat: "{0:#,0}"));
            netAmountLayout.InputView = netAmountEntry;
            detailLayout.Children.Add(netAmountLayout);

            var scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Content = detailLayout
            };
            Content = scrollView;
        }
    }
}
