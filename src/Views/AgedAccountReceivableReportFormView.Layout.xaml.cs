/*
 * Builds the aged receivables report page in code. A button opens the filter popup, and the
 * popup's accept button runs ShowReportCommand. The grid shows pages of ten rows from the pager,
 * which is bound to the report items.
 */
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using LorroTix.ViewModels.Reports;

namespace LorroTix.Views
{
	public partial class AgedAccountReceivableReportFormView : ContentPage
	{
		private AgedAccountReceivableReportFormView AgedAccountReceivableReportForm;
		private SfButton fullScreenPopupButton;
		private SfDataGrid dataGrid;
		private SfDataPager dataPager;
		private SfPopupLayout FullScreenDialog;

		/// <summary>
		/// Group separators and two decimals, so a numeric value of 1234.5 shows as 1,234.50.
		/// </summary>
		private const string AmountFormat = "{0:#,#0.00}";

		private void InitializeComponent()
		{
			AgedAccountReceivableReportForm = this;
			fullScreenPopupButton = new SfButton();
			dataGrid = new SfDataGrid();
			dataPager = new SfDataPager();
			FullScreenDialog = new SfPopupLayout();

			NavigationPage.SetBackButtonTitle(this, "Back");
			this.SetBinding(TitleProperty, "PageTitle");

			// Filter button
			fullScreenPopupButton.Text = "Show Filter";
			fullScreenPopupButton.CornerRadius = new Thickness(5);
			fullScreenPopupButton.BackgroundColor = Color.FromHex("#40DCB2");
			fullScreenPopupButton.Margin = new Thickness(10, 10, 10, 10);
			fullScreenPopupButton.TextColor = Color.White;
			fullScreenPopupButton.HeightRequest = 40;
			fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
			fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));

			// Empty report notice
			var noRecordLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "There is no data available",
				TextColor = Color.Orange
			};
			noRecordLabel.SetBinding(IsVisibleProperty, "NoRecordExist");

			// Report grid
			dataGrid.AutoGenerateColumns = false;
			dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
			dataGrid.AllowSorting = true;
			dataGrid.ColumnSizer = ColumnSizer.Auto;
			dataGrid.SetBinding(IsVisibleProperty, "RecordExist");
			dataGrid.AllowDiagonalScrolling = false;
			dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

			var decimalConverter = (IValueConverter)Application.Current.Resources["DecimalConverter"];

			var branchColumn = new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Branch",
				MappingName = "BranchName",
				TextAlignment = TextAlignment.Start
			};
			branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
			dataGrid.Columns.Add(branchColumn);

			dataGrid.Columns.Add(new GridTextColumn
			{
				HeaderText = "Customer Name",
				MappingName = "CustomerName",
				TextAlignment = TextAlignment.Start,
				HeaderFontAttribute = FontAttributes.Bold
			});

			dataGrid.Columns.Add(new GridTextColumn
			{
				HeaderText = "Total (PKR)",
				DisplayBinding = new Binding("TotalAmount", converter: decimalConverter, stringFormat: AmountFormat),
				TextAlignment = TextAlignment.End,
				HeaderFontAttribute = FontAttributes.Bold
			});

			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[0]", "Column0", "IsColumn0Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[1]", "Column1", "IsColumn1Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[2]", "Column2", "IsColumn2Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[3]", "Column3", "IsColumn3Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[4]", "Column4", "IsColumn4Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[5]", "Column5", "IsColumn5Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[6]", "Column6", "IsColumn6Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[7]", "Column7", "IsColumn7Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[8]", "Column8", "IsColumn8Hidden", decimalConverter));
			dataGrid.Columns.Add(CreateAgingColumn("ColumnNames[9]", "Column9", "IsColumn9Hidden", decimalConverter));

			// Pager
			Grid.SetRow(dataPager, 0);
			dataPager.PageSize = 10;
			dataPager.HeightRequest = 50;
			dataPager.NumericButtonCount = 20;
			dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
			dataPager.ButtonShape = ButtonShape.Circle;
			dataPager.SetBinding(SfDataPager.SourceProperty, "AgedAccountReceivableReportItems");
			var pagerHeight = new OnPlatform<double> { iOS = 50, Android = 50, WinPhone = 70 };
			dataPager.HeightRequest = pagerHeight;

			// Filter popup
			var popupView = new PopupView
			{
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "Cancel",
				AcceptButtonText = "Apply Filter",
				HeaderTemplate = CreateFilterHeaderTemplate(),
				ContentTemplate = new DataTemplate(new PopupContentTemplate { root = this }.LoadDataTemplate)
			};
			popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");
			FullScreenDialog.PopupView = popupView;

			var layout = new StackLayout();
			layout.Children.Add(fullScreenPopupButton);
			layout.Children.Add(noRecordLabel);
			layout.Children.Add(dataGrid);
			layout.Children.Add(dataPager);
			layout.Children.Add(FullScreenDialog);

			Content = new ScrollView { Content = layout };
		}

		/// <summary>
		/// Header text, value and hidden state all come from view model bindings.
		/// </summary>
		private static GridTextColumn CreateAgingColumn(string headerPath, string valuePath, string hiddenPath, IValueConverter decimalConverter)
		{
			var column = new GridTextColumn();
			column.SetBinding(GridColumn.HeaderTextProperty, headerPath);
			column.DisplayBinding = new Binding(valuePath, converter: decimalConverter, stringFormat: AmountFormat);
			column.TextAlignment = TextAlignment.End;
			column.SetBinding(GridColumn.IsHiddenProperty, hiddenPath);
			column.HeaderFontAttribute = FontAttributes.Bold;
			return column;
		}
	}
}
