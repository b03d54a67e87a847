/*
 * Builds the expense page's view tree in code instead of XAML. A swipeable, multi-select list
 * shows Expense.ExpenseDetails, with a header of head fields and a footer of totals, and a
 * two-button confirmation popup sits below it. Every binding is a path on the page's
 * BindingContext. List swipes and taps are sent to SwipeCommand and ExpenseDetailCommand through
 * EventToCommandBehavior. Styles and converters are read from Application.Current.Resources, so
 * those keys must be present before the page is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using LorroTix;
using LorroTix.Behaviors;
namespace LorroTix.Views
{
	public partial class ExpensePostView : ContentPage
	{
		private ExpensePostView ExpenseForm;
		/// <summary>
		/// The header and footer come from DataTemplates, so their controls are built by the list
		/// and not while InitializeComponent runs.
		/// </summary>
		private SfListView listView;
		private DataTemplate RightSwipeTemplate;
		private SfPopupLayout Confirmation;
		/// <summary>
		/// Set through the out parameter in LoadListHeader, so it stays null until the list builds
		/// its header.
		/// </summary>
		private SfListView attachmentListView;

		/// <summary>
		/// The swipe threshold is half the swipe offset on every idiom: 50 of 100 on a phone, and
		/// 100 of 200 elsewhere.
		/// </summary>
		private void InitializeComponent()
		{
			ExpenseForm = this;
			SetBinding(TitleProperty, new Binding("PageTitle"));

			listView = new SfListView
			{
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			listView.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10));
			listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("Expense.ExpenseDetails"));
			listView.HeaderTemplate = new DataTemplate(LoadListHeader);

			var swipeBehavior = new EventToCommandBehavior();
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SwipeCommand"));
			swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
			swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
			listView.Behaviors.Add(swipeBehavior);

			var tapBehavior = new EventToCommandBehavior();
			tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ExpenseDetailCommand"));
			tapBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
			tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
			listView.Behaviors.Add(tapBehavior);

			RightSwipeTemplate = CreateDeleteTemplate();
			listView.RightSwipeTemplate = RightSwipeTemplate;
			listView.ItemTemplate = new DataTemplate(new ExpenseLineTemplate().LoadDataTemplate);
			listView.FooterTemplate = new DataTemplate(LoadListFooter);

			var popupView = new PopupView
			{
				AcceptButtonText = "Allow",
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "Deny",
				HeaderHeight = 35,
				HeightRequest = 600,
				ShowCloseButton = false,
				WidthRequest = 500,
				HeaderTemplate = CreateConfirmationPopupHeaderTemplate(),
				ContentTemplate = CreateConfirmationPopupContentTemplate()
			};

			Confirmation = new SfPopupLayout
			{
				PopupView = popupView
			};

			var layout = new StackLayout();
			layout.Children.Add(listView);
			layout.Children.Add(Confirmation);
			Content = layout;
		}

		/// <summary>
		/// The expense head: where it is paid from, to whom, the date, series and group, the
		/// attachments (their button and list), and the button that opens a new line
		/// (ExpenseDetailCommand with no item). Pay From and Contact follow IsCustomerEnabled (locked in a
		/// revise too), the date, series and group IsEnabled: an approved or void expense's head is locked.
		/// </summary>
		private View LoadListHeader()
		{
			var layout = new StackLayout { Padding = new Thickness(5) };
			layout.Children.Add(CreateComboBox("Pay From", "AccountList", "Name", "SelectedAccount", "PayFromChangeCommand", "IsCustomerEnabled"));
			layout.Children.Add(CreateComboBox("Contact", "ContactList", "Name", "SelectedContact", "ContactChangeCommand", "IsCustomerEnabled"));

			var exchangeRate = new Label { Style = (Style)Application.Current.Resources["LableFont"] };
			exchangeRate.SetBinding(Label.TextProperty, new Binding("Expense.ExchangeRateMessage"));
			// The label shares ShowExchangeRate with the foreign-currency net row in the footer,
			// so the two show and hide together.
			exchangeRate.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));
			layout.Children.Add(exchangeRate);

			var dateLayout = new SfTextInputLayout { Hint = "Date", Style = (Style)Application.Current.Resources["sftextInputLayoutStyle"] };
			var datePicker = new DatePicker();
			datePicker.SetBinding(DatePicker.DateProperty, new Binding("Expense.Date", BindingMode.TwoWay));
			datePicker.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
			dateLayout.InputView = datePicker;
			layout.Children.Add(dateLayout);

			// A null DisplayMemberPath makes the combo box show each series item as it is.
			layout.Children.Add(CreateComboBox("Series", "SeriesList", null, "SelectedSeries", "SeriesChangeCommand", "IsEnabled"));
			layout.Children.Add(CreateComboBox("Master Group", "MasterGroupsList", "Name", "SelectedMasterGroup", "MasterGroupChangeCommand", "IsEnabled"));

			layout.Children.Add(AttachmentSection.Create("Expense.Attachments", CreateAttachmentItemTemplate(), out attachmentListView));

			var addDetail = new Button { Text = "Add Expense Line" };
			addDetail.SetBinding(Button.CommandProperty, new Binding("ExpenseDetailCommand"));
			layout.Children.Add(addDetail);
			return layout;
		}

		/// <summary>
		/// Each path argument is resolved against the page's BindingContext. The selection binds
		/// two-way, and the SelectionChanged event invokes the command at changeCommandPath.
		/// </summary>
		private static SfTextInputLayout CreateComboBox(string hint, string listPath, string displayMemberPath, string selectedPath, string changeCommandPath, string enabledPath)
		{
			var comboBox = new SfComboBox { DisplayMemberPath = displayMemberPath, Style = (Style)Application.Current.Resources["SfComboBoxStyle"] };
			comboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding(listPath));
			comboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
			comboBox.SetBinding(IsEnabledProperty, new Binding(enabledPath));
			var changeBehavior = new EventToCommandBehavior();
			changeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
			changeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(changeCommandPath));
			comboBox.Behaviors.Add(changeBehavior);
			return new SfTextInputLayout { Hint = hint, InputView = comboBox, Style = (Style)Application.Current.Resources["sftextInputLayoutStyle"] };
		}

		/// <summary>
		/// The totals under the lines: gross, tax, the net in the expense currency when it differs,
		/// and the net.
		/// </summary>
		private View LoadListFooter()
		{
			var layout = new StackLayout { Padding = new Thickness(5), HorizontalOptions = LayoutOptions.EndAndExpand };
			layout.Children.Add(CreateTotalRow("Gross: ", new Binding("Expense.GrossAmount")));
			layout.Children.Add(CreateTotalRow("Tax: ", new Binding("Expense.TaxAmount")));
			var netInCurrency = CreateTotalRow(null, new Binding("Expense.NetInForgienCurrency"));
			((Label)netInCurrency.Children[0]).SetBinding(Label.TextProperty, new Binding("SelectedCurrency.Code", stringFormat: "Net ({0}):"));
			netInCurrency.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));
			layout.Children.Add(netInCurrency);
			var net = CreateTotalRow(null, new Binding("Expense.NetAmount"));
			((Label)net.Children[0]).SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));
			layout.Children.Add(net);
			return layout;
		}

		/// <summary>
		/// The row holds the caption label first and the amount second. LoadListFooter relies on
		/// that order when it rebinds Children[0].
		/// </summary>
		private static StackLayout CreateTotalRow(string caption, Binding amount)
		{
			// This changes the caller's Binding object, so each call needs a new Binding.
			amount.Converter = (IValueConverter)Application.Current.Resources["DecimalConverter"];
			var amountLabel = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Black };
			amountLabel.SetBinding(Label.TextProperty, amount);
			var row = new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = 225 };
			row.Children.Add(new Label { Text = caption, FontSize = 12, TextColor = Color.Green });
			row.Children.Add(amountLabel);
			return row;
		}
	}
}
