using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix;
using LorroTix.Behaviors;
namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpensePostView : ContentPage
	{
		/// <summary>
		/// Builds the page in code; the bindings below resolve against whatever BindingContext is
		/// assigned later.
		/// </summary>
		public ExpensePostView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Both gesture behaviours pass their event args through the shared
		/// "LocalSyncfusionListConverter" resource.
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
			listView.SetValue(Layout.PaddingProperty, new Thickness(10));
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

			RightSwipeTemplate = new DataTemplate(LoadRightSwipeView);
			listView.RightSwipeTemplate = RightSwipeTemplate;
			listView.ItemTemplate = new DataTemplate(LoadExpenseItem);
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
				HeaderTemplate = new DataTemplate(LoadPopupHeader),
				ContentTemplate = new DataTemplate(LoadPopupContent)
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
	}
}
