/*
 * Builds the dashboard page in code as a scrolling stack of cards. Each card holds a titled header
 * and a data grid or Syncfusion chart bound to a view-model list. Most cards bind their visibility
 * to that list through a shared app-level converter. InitializeComponent registers four chart
 * palettes as page resources and assembles the cards, while the static helpers give every header
 * and legend the same look.
 */
using Syncfusion.SfChart.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;


namespace LorroTix.Views
{
    public partial class DashboardView : ContentPage
    {
        /// <summary>
        /// Shared by the sales separator, each header rule and the bottom spacer, so changing it
        /// restyles them together.
        /// </summary>
        private static readonly Color SeparatorColor = Color.FromHex("#D1DBE1");

        private DashboardView Dashboard;
        private SfDataGrid dataGrid;

        /// <summary>
        /// The app-level ObjectListVisibilityConverter resource must already exist, because its
        /// lookup runs before any card is built.
        /// </summary>
        private void InitializeComponent()
        {
            var colors = new ChartColorCollection
            {
                Color.FromHex("#FFF38F"),
                Color.FromHex("#FFAFBC"),
                Color.FromHex("#90F7D7")
            };
            var colors2 = new ChartColorCollection
            {
                Color.FromHex("#5CE191"),
                Color.FromHex("#9B92FF"),
                Color.FromHex("#66B3FF"),
                Color.FromHex("#2EC7C9")
            };
            var colors3 = new ChartColorCollection
            {
                Color.FromHex("#AFA8FF"),
                Color.FromHex("#66B3FF"),
                Color.FromHex("#5CE191"),
                Color.FromHex("#FFAF26"),
                Color.FromHex("#FF6680")
            };
            var expenseItemColor = new ChartColorCollection
            {
                Color.FromHex("#8CCCAB"),
                Color.FromHex("#E57368"),
                Color.FromHex("#37A2DA"),
                Color.FromHex("#22C0E7"),
                Color.FromHex("#D7D98B")
            };

            var resources = new ResourceDictionary();
            resources.Add("Colors", colors);
            resources.Add("Colors2", colors2);
            resources.Add("Colors3", colors3);
            resources.Add("expenseItemColor", expenseItemColor);

            Dashboard = this;
            Resources = resources;
            Title = "Dashboard";
            BackgroundImage = "darktexture.jpg";

            var objectListVisibilityConverter = (IValueConverter)Application.Current.Resources["ObjectListVisibilityConverter"];

            var content = new StackLayout();

            // Intro video
            var introVideo = new WebView
            {
                HeightRequest = 300,
                Source = "https://www.youtube.com/embed/X7L_KRHe1ZU?rel=0",
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 150
            };
            introVideo.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanShowIntroVideo", BindingMode.TwoWay));
            content.Children.Add(introVideo);

            // Sales
            var salesLabel = CreateTitleLabel("Sales");
            salesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SaleInvoiceKpiItem", converter: objectListVisibilityConverter));
            content.Children.Add(salesLabel);

            var salesSeparator = new BoxView
            {
                HeightRequest = 0.6,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = SeparatorColor
            };
            salesSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("SaleInvoiceKpiItem", converter: objectListVisibilityConverter));
            content.Children.Add(salesSeparator);

            var salesCard = new SfCardView();
            salesCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("SaleInvoiceKpiItem", converter: objectListVisibilityConverter));
            var salesItems = new StackLayout();
            salesItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SaleInvoiceKpiItem"));
            BindableLayout.SetItemTemplate(salesItems, LoadDataTemplate());
            salesCard.Content = salesItems;
            content.Children.Add(salesCard);

            // Cash and banks
            var cashCard = new SfCardView { HorizontalOptions = LayoutOptions.FillAndExpand };
            cashCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("MoneyInHandItem", converter: objectListVisibilityConverter));
            var cashLayout = new StackLayout();
            cashLayout.Children.Add(CreateHeader("Cash and Banks"));

            dataGrid = new SfDataGrid
            {
                Margin = new Thickness(20, 10, 20, 10),
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Auto,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("MoneyInHandItem"));
            dataGrid.Columns.Add(new GridTextColumn
            {
                ColumnSizer = ColumnSizer.Auto,
                MappingName = "Name",
                RecordFont = "11",
                TextAlignment = TextAlignment.Start,
                HeaderTemplate = CreateNameHeaderTemplate()
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                ColumnSizer = ColumnSizer.Star,
                MappingName = "MyQuantity",
                RecordFont = "11",
                TextAlignment = TextAlignment.End,
                HeaderTemplate = CreateAmountHeaderTemplate()
            });
            cashLayout.Children.Add(dataGrid);
            cashCard.Content = cashLayout;
            content.Children.Add(cashCard);

            // Invoices
            var invoicesCard = new SfCardView { HorizontalOptions = LayoutOptions.FillAndExpand };
            invoicesCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("IncomeDecimalItem", converter: objectListVisibilityConverter));
            var invoicesLayout = new StackLayout();
            invoicesLayout.Children.Add(CreateHeader("Invoices"));

            var invoicesChart = new SfChart
            {
                Margin = new Thickness(-15, 0, 0, 0),
                HeightRequest = 400,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Legend = CreateLegend()
            };
            var invoicesSeries = new PieSeries
            {
                CircularCoefficient = 0.6,
                DataMarkerPosition = CircularSeriesDataMarkerPosition.OutsideExtended,
                EnableAnimation = true,
                EnableDataPointSelection = true,
                EnableSmartLabels = true,
                EnableTooltip = true,
                ExplodeOnTouch = true,
                SelectedDataPointColor = Color.AntiqueWhite,
                StrokeColor = Color.White,
                StrokeWidth = 0.2,
                XBindingPath = "Name",
                YBindingPath = "Value",
                ColorModel = new ChartColorModel { CustomBrushes = colors, Palette = ChartColorPalette.Custom },
                DataMarker = new ChartDataMarker { LabelTemplate = CreateNameValueItemTemplate() }
            };
            invoicesSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("IncomeDecimalItem"));
            invoicesChart.Series.Add(invoicesSeries);
            invoicesLayout.Children.Add(invoicesChart);
            invoicesCard.Content = invoicesLayout;
            content.Children.Add(invoicesCard);

            // Top products
            var topProductsCard = new SfCardView { HorizontalOptions = LayoutOptions.FillAndExpand };
            topProductsCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("TopProductsItem", converter: objectListVisibilityConverter));
            var topProductsLayout = new StackLayout();
            topProductsLayout.Children.Add(CreateHeader("Top Products"));

            var topProductsChart = new SfChart
            {
                Margin = new Thickness(-2, 0, 0, 0),
                HeightRequest = 300,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Legend = CreateLegend(),
                ColorModel = new ChartColorModel { CustomBrushes = colors, Palette = ChartColorPalette.Custom }
            };
            var topProductsSeries = new DoughnutSeries
            {
                CircularCoefficient = 0.6,
                DataMarkerPosition = CircularSeriesDataMarkerPosition.OutsideExtended,
                EnableAnimation = true,
                EnableDataPointSelection = true,
                EnableSmartLabels = true,
                EnableTooltip = true,
                ExplodeOnTouch = false,
                LegendIcon = ChartLegendIcon.Circle,
                StrokeColor = Color.White,
                StrokeWidth = 0.5,
                XBindingPath = "Name",
                YBindingPath = "Amount",
                ColorModel = new ChartColorModel { CustomBrushes = colors2, Palette = ChartColorPalette.Custom },
                DataMarker = new ChartDataMarker { ShowLabel = true, LabelTemplate = CreateNameAmountItemTemplate() }
            };
            topProductsSeries.SetBinding(AccumulationSeries.ExplodeIndexProperty, new Binding("SelectedIndex"));
            topProductsSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("TopProductsItem"));
            topProductsChart.Series.Add(topProductsSeries);
            topProductsLayout.Children.Add(topProductsChart);
            topProductsCard.Content = topProductsLayout;
            content.Children.Add(topProductsCard);

            // Top customers
            var topCustomersCard = new SfCardView { HorizontalOptions = LayoutOptions.FillAndExpand };
            topCustomersCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("TopCustomersItem", converter: objectListVisibilityConverter));
            var topCustomersLayout = new StackLayout();
            topCustomersLayout.Children.Add(CreateHeader("Top Customers"));

            var topCustomersChart = new SfChart
            {
                Margin = new Thickness(-2, 0, 0, 0),
                HeightRequest = 300,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Legend = CreateLegend(),
                ColorModel = new ChartColorModel { CustomBrushes = colors, Palette = ChartColorPalette.Custom }
            };
            var topCustomersSeries = new DoughnutSeries
            {
                CircularCoefficient = 0.6,
                DataMarkerPosition = CircularSeriesDataMarkerPosition.OutsideExtended,
                EnableAnimation = true,
                EnableDataPointSelection = true,
                EnableSmartLabels = true,
                EnableTooltip = true,
                ExplodeOnTouch = false,
                LegendIcon = ChartLegendIcon.Circle,
                StrokeColor = Color.White,
                StrokeWidth = 0.5,
                XBindingPath = "Name",
                YBindingPath = "Amount",
                ColorModel = new ChartColorModel { CustomBrushes = colors3, Palette = ChartColorPalette.Custom },
                DataMarker = new ChartDataMarker { ShowLabel = true, LabelTemplate = CreateNameAmountItemTemplate() }
            };
            topCustomersSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("TopCustomersItem"));
            topCustomersChart.Series.Add(topCustomersSeries);
            topCustomersLayout.Children.Add(topCustomersChart);
            topCustomersCard.Content = topCustomersLayout;
            content.Children.Add(topCustomersCard);

            // Account receivable aging
            var receivableCard = new SfCardView();
            var receivableLayout = new StackLayout();
            receivableLayout.Children.Add(CreateHeader("Account Receivable Aging"));

            var receivableChart = new SfChart
            {
                HeightRequest = 400,
                PrimaryAxis = new CategoryAxis(),
                SecondaryAxis = new NumericalAxis { LabelStyle = new ChartAxisLabelStyle { LabelFormat = "#,###" } }
            };
            var receivableSeries = new ColumnSeries
            {
                EnableAnimation = true,
                XBindingPath = "Days",
                YBindingPath = "Amount",
                DataMarker = new ChartDataMarker
                {
                    ShowLabel = true,
                    LabelStyle = new DataMarkerLabelStyle
                    {
                        Angle = 20,
                        BackgroundColor = Color.Crimson,
                        LabelFormat = "#,###"
                    }
                }
            };
            receivableSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("AccountReceivableItem"));
            receivableChart.Series.Add(receivableSeries);
            receivableLayout.Children.Add(receivableChart);
            receivableCard.Content = receivableLayout;
            content.Children.Add(receivableCard);

            // Expenses
            var expensesCard = new SfCardView { HorizontalOptions = LayoutOptions.FillAndExpand };
            expensesCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("ExpensesItem", converter: objectListVisibilityConverter));
            var expensesLayout = new StackLayout();
            expensesLayout.Children.Add(CreateHeader("Expenses"));

            var expensesChart = new SfChart
            {
                Margin = new Thickness(-15, 0, 0, 0),
                HeightRequest = 300,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Legend = CreateLegend()
            };
            var expensesSeries = new PieSeries
            {
                CircularCoefficient = 0.6,
                DataMarkerPosition = CircularSeriesDataMarkerPosition.OutsideExtended,
                EnableAnimation = true,
                EnableDataPointSelection = true,
                EnableSmartLabels = true,
                EnableTooltip = true,
                ExplodeOnTouch = true,
                LegendIcon = ChartLegendIcon.Circle,
                SelectedDataPointColor = Color.AntiqueWhite,
                StrokeColor = Color.White,
                StrokeWidth = 0.1,
                XBindingPath = "Name",
                YBindingPath = "Amount",
                ColorModel = new ChartColorModel { CustomBrushes = expenseItemColor, Palette = ChartColorPalette.Custom },
                DataMarker = new ChartDataMarker { ShowLabel = true, LabelTemplate = CreateNameAmountItemTemplate() }
            };
            expensesSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("ExpensesItem"));
            expensesChart.Series.Add(expensesSeries);
            expensesLayout.Children.Add(expensesChart);
            expensesCard.Content = expensesLayout;
            content.Children.Add(expensesCard);

            // Bottom spacer
            var bottomCard = new SfCardView
            {
                Content = new BoxView
                {
                    HeightRequest = 10.6,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = SeparatorColor
                }
            };
            content.Children.Add(bottomCard);

            var scrollView = new ScrollView { Content = content };
            var root = new StackLayout();
            root.Children.Add(scrollView);
            Content = root;
        }

        private static Label CreateTitleLabel(string text)
        {
            return new Label
            {
                Margin = new Thickness(17, 10, 0, 5),
                FontFamily = "Roboto",
                FontSize = 19,
                Text = text,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        private static StackLayout CreateHeader(string text)
        {
            // The label is stacked above a thin full-width rule, matching the separate sales title
            // and separator.
            var header = new StackLayout();
            header.Children.Add(CreateTitleLabel(text));
            header.Children.Add(new BoxView
            {
                HeightRequest = 0.6,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = SeparatorColor
            });
            return header;
        }

        private static ChartLegend CreateLegend()
        {
            return new ChartLegend
            {
                DockPosition = LegendPlacement.Bottom,
                IconHeight = 14,
                IconWidth = 14,
                OverflowMode = ChartLegendOverflowMode.Scroll
            };
        }
    }
}
