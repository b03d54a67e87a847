/*
 * Builds the sale return page in code: a swipeable, multi-select list of the bound sale return
 * details, followed by a Yes/No confirmation popup, both stacked in one root layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.ListView.XForms;
using LorroTix;
using LorroTix.ViewModels;
using LorroTix.Models.SaleReturn;
using LorroTix.Helpers;
using LorroTix.Views.Accounting;
using LorroTix.CommonViews;
using Newtonsoft.Json;
using LorroTix.Services;
using LorroTix.Services.Constants;
using LorroTix.Services.Shared;
using LorroTix.PromoModels;
using LorroTix.CustomPageModels;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleReturnFormView : ContentPage
	{
		/// <summary>
		/// Named elements are created and registered first, because each template loader receives
		/// them through parentValues; the Swiping and ItemTapped events reach the view model's
		/// commands.
		/// </summary>
		private void InitializeComponent()
		{
			var rootLayout = new StackLayout();
			SaleReturnForm = this;
			listView = new SfListView();
			RightSwipeTemplate = new DataTemplate();
			Confirmation = new SfPopupLayout();

			var nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("SaleReturnForm", this);
			if (StyleId == null)
				StyleId = "SaleReturnForm";
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("listView", listView);
			if (listView.StyleId == null)
				listView.StyleId = "listView";
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("RightSwipeTemplate", RightSwipeTemplate);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("Confirmation", Confirmation);
			if (Confirmation.StyleId == null)
				Confirmation.StyleId = "Confirmation";

			SetBinding(Page.TitleProperty, "PageTitle");

			listView.SetValue(Layout.PaddingProperty, new Thickness(10d, 10d, 10d, 10d));
			listView.SetValue(SfListView.AllowSwipingProperty, true);
			listView.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.DynamicHeight);
			listView.SetValue(SfListView.FocusBorderThicknessProperty, new Thickness(0d));
			listView.SetValue(SfListView.IsScrollBarVisibleProperty, false);
			listView.SetValue(SfListView.IsStickyHeaderProperty, false);
			listView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d;
			listView.SetValue(SfListView.ItemSpacingProperty, new Thickness(0d));
			listView.SetBinding(SfListView.ItemsSourceProperty, "SaleReturn.SaleReturnDetails");
			listView.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Multiple);
			listView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d;
			listView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d;

			var headerTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)headerTemplate).LoadTemplate = new ListHeaderTemplateLoader
			{
				parentValues = new object[] { headerTemplate, listView, rootLayout, this },
				root = this
			}.LoadDataTemplate;
			listView.SetValue(SfListView.HeaderTemplateProperty, headerTemplate);

			var listConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];

			var swipingBehavior = new EventToCommandBehavior();
			swipingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
			swipingBehavior.EventArgsConverter = listConverter;
			swipingBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
			listView.Behaviors.Add(swipingBehavior);

			var itemTappedBehavior = new EventToCommandBehavior();
			itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleReturnDetailCommand");
			itemTappedBehavior.EventArgsConverter = listConverter;
			itemTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
			listView.Behaviors.Add(itemTappedBehavior);

			((Xamarin.Forms.Internals.IDataTemplate)RightSwipeTemplate).LoadTemplate = new RightSwipeTemplateLoader
			{
				parentValues = new object[] { RightSwipeTemplate, listView, rootLayout, this },
				root = this
			}.LoadDataTemplate;
			listView.SetValue(SfListView.RightSwipeTemplateProperty, RightSwipeTemplate);

			var itemTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = new ItemTemplateLoader
			{
				parentValues = new object[] { itemTemplate, listView, rootLayout, this },
				root = this
			}.LoadDataTemplate;
			listView.SetValue(SfListView.ItemTemplateProperty, itemTemplate);

			var footerTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)footerTemplate).LoadTemplate = new ListFooterTemplateLoader
			{
				parentValues = new object[] { footerTemplate, listView, rootLayout, this },
				root = this
			}.LoadDataTemplate;
			listView.SetValue(SfListView.FooterTemplateProperty, footerTemplate);

			rootLayout.Children.Add(listView);

			var popupView = new PopupView();
			popupView.SetValue(PopupView.AcceptButtonTextProperty, "Yes");
			popupView.SetValue(PopupView.AppearanceModeProperty, AppearanceMode.TwoButton);
			popupView.SetValue(PopupView.DeclineButtonTextProperty, "No");
			popupView.SetValue(PopupView.HeaderHeightProperty, 35);
			popupView.SetValue(VisualElement.HeightRequestProperty, 600d);
			popupView.SetValue(PopupView.ShowCloseButtonProperty, false);
			popupView.SetValue(VisualElement.WidthRequestProperty, 500d);

			var popupHeaderTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)popupHeaderTemplate).LoadTemplate = new PopupHeaderTemplateLoader
			{
				parentValues = new object[] { popupHeaderTemplate, popupView, Confirmation, rootLayout, this },
				root = this
			}.LoadDataTemplate;
			popupView.SetValue(PopupView.HeaderTemplateProperty, popupHeaderTemplate);

			var popupContentTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)popupContentTemplate).LoadTemplate = new PopupContentTemplateLoader
			{
				parentValues = new object[] { popupContentTemplate, popupView, Confirmation, rootLayout, this },
				root = this
			}.LoadDataTemplate;
			popupView.SetValue(PopupView.ContentTemplateProperty, popupContentTemplate);

			Confirmation.SetValue(SfPopupLayout.PopupViewProperty, popupView);
			rootLayout.Children.Add(Confirmation);

			Content = rootLayout;
		}
	}
}
