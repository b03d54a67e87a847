/*
 * Builds the sale order report page: it sets up the data grid's row styling and adds
 * platform-specific toolbar items whose commands and visibility are bound by property path. It
 * also builds a filter popup in code: header and item templates, plus a scrollable grid of
 * auto-complete, combo box and date inputs bound by path to the view model. The small static and
 * instance helpers at the bottom share one pattern: each creates a control, attaches its bindings
 * and returns it, so the filter form is assembled from repeated calls. Styles come from the page's
 * resources first and fall back to the application's resources.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using LorroTix.Behaviors;

namespace LorroTix.Views.Reports.SaleOrderReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderReport : ContentPage
    {
        public object NameEntry { get;}

        public SaleOrderReport()
        {
            InitializeComponent();
            // An alternation count of 2 makes the grid style every other row differently, so
            // consecutive rows alternate.
            dataGrid.AlternationCount = 2;                    
            dataGrid.GridStyle = new CustomStyles();
            var actionSheetToolbarItem = new Controls.BindableToolbarItem();
            var pdf = new Controls.BindableToolbarItem();
            var send = new Controls.BindableToolbarItem();

            // Only iOS and Android get toolbar items; any other platform falls through the switch
            // and the page has none. The pdf and send items are built on every platform but are
            // added only on Android.
            switch (Device.RuntimePlatform)
            {
                // iOS gets one primary icon item that is always visible and opens an action sheet
                // command, instead of separate overflow entries.
                case (Device.iOS):
                    {
                        actionSheetToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                        actionSheetToolbarItem.IsVisible = true;
                        actionSheetToolbarItem.IconImageSource = "toolbar.png";
                        actionSheetToolbarItem.Order = ToolbarItemOrder.Primary;
                        ToolbarItems.Add(actionSheetToolbarItem);
                    }
                    break;
                // Android puts Download PDF and Send in the secondary (overflow) menu, and both
                // are shown or hidden by the same ShowCopyPrintButton path.
                case (Device.Android):
                    {
                        pdf.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                        pdf.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        pdf.Order = ToolbarItemOrder.Secondary;
                        pdf.Text = "Download PDF";
                        ToolbarItems.Add(pdf);
                    }
                    {
                        send.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                        send.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        send.Order = ToolbarItemOrder.Secondary;
                        send.Text = "Send";
                        ToolbarItems.Add(send);
                    }
                    break;
            }
        }

        /// <summary>
        /// The DataTemplate factory lambda runs each time the template is inflated, so every use
        /// gets its own StackLayout and label rather than sharing one instance.
        /// </summary>
        private DataTemplate CreateFilterHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Padding = new Thickness(10, 10, 0, 0) };
                layout.Children.Add(new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Filter",
                    VerticalTextAlignment = TextAlignment.Center
                });
                return layout;
            });
        }

        /// <summary>
        /// Static because it touches no page state. Each inflated item shows the Name property of
        /// the item bound to it, so any list whose items expose Name can use this template.
        /// </summary>
        private static DataTemplate CreateNameItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var itemLayout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };
                itemLayout.Children.Add(nameLabel);

                return itemLayout;
            });
        }

        /// <summary>
        /// Builds the filter form of the popup. Every binding resolves against the view model, so
        /// each choice goes into SaleOrderReportParams through its Selected* setter. Optional rows
        /// take their height from the view model, which sets 0 when a filter is disabled.
        /// </summary>
        private object LoadFilterContentTemplate()
        {
            // Rows 1 to 3 (customer, dates, status) keep a fixed height of 60, while the other
            // rows bind their height to a view model path. Rows 5 to 9 all bind to
            // SalesGeographyHeight, so the whole region-to-sub-area block is sized together.
            var grid = new Grid
            {
                Padding = new Thickness(15, 20, 15, 0),
                BackgroundColor = Color.White
            };
            // The array has 13 entries, one for each row index 0 to 12 used by the AddToRow calls
            // below, so adding or removing a filter means editing this list at the same position.
            foreach (var height in new[] { "BranchHeight", null, null, null, "MasterGroupHeight",
                "SalesGeographyHeight", "SalesGeographyHeight", "SalesGeographyHeight", "SalesGeographyHeight", "SalesGeographyHeight",
                "SalesmanHeight", "OrderBookerHeight", "DeliveryPersonHeight" })
            {
                // The fixed 60 is the default; a non-null path replaces it with a binding, so a
                // null entry keeps its row at 60 whatever the view model does.
                var row = new RowDefinition { Height = 60 };
                if (height != null)
                    row.SetBinding(RowDefinition.HeightProperty, new Binding(height));
                grid.RowDefinitions.Add(row);
            }

            // Branches
            var branchAutoComplete = new SfAutoComplete
            {
                MultiSelectMode = MultiSelectMode.Token,
                TokensWrapMode = TokensWrapMode.Wrap,
                IsSelectedItemsVisibleInDropDown = false,
                DropDownItemHeight = 40,
                MaximumDropDownHeight = 150,
                Style = GetStyle("SfAutoCompleteStyle"),
                Watermark = "Branches",
                ItemTemplate = CreateNameItemTemplate()
            };
            branchAutoComplete.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableBranch"));
            branchAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("BranchList"));
            branchAutoComplete.DisplayMemberPath = "Name";
            // Both the single selected item and the list of selected indices are bound two-way,
            // because token mode allows several branches to be picked at once.
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedBranch", BindingMode.TwoWay));
            branchAutoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, new Binding("SelectedBranchIndices", BindingMode.TwoWay));
            AddToRow(grid, 0, branchAutoComplete, "EnableBranch");

            // Customer
            var customerAutoComplete = new SfAutoComplete
            {
                DropDownItemHeight = 40,
                MaximumDropDownHeight = 150,
                Style = GetStyle("SfAutoCompleteStyle"),
                Watermark = "Customer",
                DisplayMemberPath = "Name",
                ItemTemplate = CreateNameItemTemplate()
            };
            customerAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
            customerAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
            // Two behaviors are attached: SelectionChanged runs when an item is picked from the
            // list, and ValueChanged runs as the typed text changes, so the view model is told
            // about both.
            customerAutoComplete.Behaviors.Add(CreateCommandBehavior("CustomerChangeCommand", "SelectionChanged"));
            customerAutoComplete.Behaviors.Add(CreateCommandBehavior("CustomerValueCommand", "ValueChanged"));
            // A null visibility path leaves the customer, date and status rows always visible.
            AddToRow(grid, 1, customerAutoComplete, null);

            // Date range
            var datesGrid = new Grid { RowSpacing = 0 };
            // Star widths are relative, so two columns of 50 star each split the width 1:1; for
            // example a 300-wide grid gives each date picker 150.
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            var fromLayout = CreateInputLayout("From Date", CreateDatePicker("SaleOrderReportParams.From"));
            var toLayout = CreateInputLayout("To Date", CreateDatePicker("SaleOrderReportParams.To"));
            // Only the To Date layout needs a column set; From Date stays in the default column 0.
            Grid.SetColumn(toLayout, 1);
            datesGrid.Children.Add(fromLayout);
            datesGrid.Children.Add(toLayout);
            AddToRow(grid, 2, datesGrid, null);

            // Status
            AddToRow(grid, 3, CreateInputLayout("Status", CreateComboBox("StatusList", "SelectedStatus", "StatusChangeCommand", "Description")), null);

            // Master group; its error comes from MasterGroupValidateToggle and MasterGroupValidateLabel.
            var masterGroupLayout = CreateInputLayout(null, CreateComboBox("MasterGroupsList", "SelectedMasterGroup", "MasterGroupChangeCommand", "Name"));
            masterGroupLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
            AddToRow(grid, 4, masterGroupLayout, "MasterGroupEnable");
            var masterGroupError = new Label { FontSize = 12, TextColor = Color.Red };
            masterGroupError.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
            masterGroupError.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
            // The error label shares row 4 with the combo box, so when MasterGroupValidateToggle
            // is true the red text is drawn in the same cell as the input. Both use
            // MasterGroupEnable, so hiding the filter hides its error too.
            AddToRow(grid, 4, masterGroupError, "MasterGroupEnable");

            // Sales geography, salesman, order booker and delivery person
            AddToRow(grid, 5, CreateInputLayout("Region", CreateComboBox("RegionList", "SelectedRegion", "RegionChangeCommand", "Name")), "SalesGeographyEnable");
            AddToRow(grid, 6, CreateInputLayout("Zone", CreateComboBox("ZoneList", "SelectedZone", "ZoneChangeCommand", "Name")), "SalesGeographyEnable");
            AddToRow(grid, 7, CreateInputLayout("Territory", CreateComboBox("TerritoryList", "SelectedTerritory", "TerritoryChangeCommand", "Name")), "SalesGeographyEnable");
            AddToRow(grid, 8, CreateInputLayout("Area", CreateComboBox("AreaList", "SelectedArea", "AreaChangeCommand", "Name")), "SalesGeographyEnable");
            AddToRow(grid, 9, CreateInputLayout("Sub Area", CreateComboBox("SubAreaList", "SelectedSubArea", "SubAreaChangeCommand", "Name")), "SalesGeographyEnable");
            AddToRow(grid, 10, CreateInputLayout("Salesman", CreateComboBox("SalesmanList", "SelectedSalesman", "SalesmanChangeCommand", "Name")), "SalesmansOnOrderEnable");
            AddToRow(grid, 11, CreateInputLayout("Order Booker", CreateComboBox("OrderBookerList", "SelectedOrderBooker", "OrderBookerChangeCommand", "Name")), "OrderBookersOnOrderEnable");
            AddToRow(grid, 12, CreateInputLayout("Delivery Person", CreateComboBox("DeliveryPersonList", "SelectedDeliveryPerson", "DeliveryPersonChangeCommand", "Name")), "DeliveryPersonsOnOrderEnable");

            // Wrapping the grid in a ScrollView lets all 13 rows be reached when they are taller
            // than the popup.
            return new ScrollView { Content = grid };
        }

        /// <summary>
        /// The row must be set before the view is added so the grid places it correctly; a null
        /// isVisiblePath adds no binding and the view keeps its default visibility.
        /// </summary>
        private static void AddToRow(Grid grid, int row, View view, string isVisiblePath)
        {
            Grid.SetRow(view, row);
            if (isVisiblePath != null)
                view.SetBinding(VisualElement.IsVisibleProperty, new Binding(isVisiblePath));
            grid.Children.Add(view);
        }

        /// <summary>
        /// The command is bound by path while the event name is a fixed value, so the same helper
        /// wires any control event to any view model command.
        /// </summary>
        private static EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            return behavior;
        }

        /// <summary>
        /// Each combo box writes its choice back two-way to selectedPath and also raises the
        /// command on SelectionChanged, letting the view model react to a change.
        /// </summary>
        private SfComboBox CreateComboBox(string itemsPath, string selectedPath, string commandPath, string displayMemberPath)
        {
            var comboBox = new SfComboBox
            {
                DisplayMemberPath = displayMemberPath,
                MaximumDropDownHeight = 150,
                Style = GetStyle("SfComboBoxStyle")
            };
            comboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding(itemsPath));
            comboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
            comboBox.Behaviors.Add(CreateCommandBehavior(commandPath, "SelectionChanged"));
            return comboBox;
        }

        private DatePicker CreateDatePicker(string datePath)
        {
            var datePicker = new DatePicker { FontSize = 12 };
            // The date is bound two-way through the converter found under this key, so picking a
            // date writes back to the path given (SaleOrderReportParams.From or To) in converted
            // form.
            datePicker.SetBinding(DatePicker.DateProperty, new Binding(datePath, BindingMode.TwoWay, GetConverter("UtcToLocalDateTimeConverter")));
            return datePicker;
        }

        /// <summary>
        /// The hint may be null; the master group caller then binds HintProperty on the returned
        /// layout.
        /// </summary>
        private SfTextInputLayout CreateInputLayout(string hint, View inputView)
        {
            return new SfTextInputLayout
            {
                Hint = hint,
                Style = GetStyle("sftextInputLayoutStyle"),
                InputView = inputView
            };
        }

        private Style GetStyle(string key)
        {
            object style;
            // The page's own resources are checked first so a local style can override one with
            // the same key in the application resources. The result is cast to Style, so a
            // resource under that key of any other type throws an InvalidCastException.
            if (Resources != null && Resources.TryGetValue(key, out style))
            {
                return (Style)style;
            }
            return (Style)Application.Current.Resources[key];
        }
    }
}
