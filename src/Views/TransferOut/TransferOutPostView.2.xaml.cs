using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Acr.UserDialogs;
using listview = Syncfusion.ListView.XForms;
using popuplayout = Syncfusion.XForms.PopupLayout;

using LorroTix.Behaviors;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutPostView : ContentPage
    {
        clsSecurity SECURITY = new clsSecurity();
        private TransferOutPostView TransferOutForm;
        private listview.SfListView listView;
        private DataTemplate RightSwipeTemplate;
        private popuplayout.SfPopupLayout Confirmation;

        public TransferOutPostView()
        {
            // Must run first, because it assigns TransferOutForm, which the title line below
            // dereferences.
            InitializeComponent();
            BindingContext = new ViewModels.TransferOutPostViewModel();
            this.TransferOutForm.Title = L10n.Term(".moduleList.TransferOut");
        }

        /// <summary>
        /// Builds the page in code and registers TransferOutForm, listView, RightSwipeTemplate and
        /// Confirmation in the name scope so the template loaders can resolve them by name.
        /// </summary>
        private void InitializeComponent()
        {
            var pageLayout = new StackLayout();
            listView = new listview.SfListView();
            var headerTemplate = new DataTemplate();
            RightSwipeTemplate = new DataTemplate();
            var itemTemplate = new DataTemplate();
            Confirmation = new popuplayout.SfPopupLayout();
            var popupView = new popuplayout.PopupView();
            var popupHeaderTemplate = new DataTemplate();
            var popupContentTemplate = new DataTemplate();

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("TransferOutForm", this);
            if (StyleId == null)
                StyleId = "TransferOutForm";
            nameScope.RegisterName("listView", listView);
            if (listView.StyleId == null)
                listView.StyleId = "listView";
            nameScope.RegisterName("RightSwipeTemplate", RightSwipeTemplate);
            nameScope.RegisterName("Confirmation", Confirmation);
            if (Confirmation.StyleId == null)
                Confirmation.StyleId = "Confirmation";
            TransferOutForm = this;

            SetBinding(TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            listView.SetValue(Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
            listView.SetValue(listview.SfListView.AllowSwipingProperty, true);
            listView.SetValue(listview.SfListView.AutoFitModeProperty, listview.AutoFitMode.DynamicHeight);
            listView.SetValue(listview.SfListView.FocusBorderThicknessProperty, new Thickness(0));
            listView.SetValue(listview.SfListView.IsScrollBarVisibleProperty, false);
            listView.SetValue(listview.SfListView.IsStickyHeaderProperty, false);
            listView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d;
            listView.SetValue(listview.SfListView.ItemSpacingProperty, new Thickness(0));
            listView.SetBinding(listview.SfListView.ItemsSourceProperty, "TransferOut.TransferOutDetails");
            listView.SetValue(listview.SfListView.SelectionModeProperty, listview.SelectionMode.Multiple);
            listView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d;
            listView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d;

            var headerLoader = new HeaderTemplateLoader();
            headerLoader.parentValues = new object[] { headerTemplate, listView, pageLayout, this };
            headerLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)headerTemplate).LoadTemplate = headerLoader.LoadDataTemplate;
            listView.SetValue(listview.SfListView.HeaderTemplateProperty, headerTemplate);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            listView.Behaviors.Add(swipeBehavior);

            var tapBehavior = new EventToCommandBehavior();
            tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TransferOutDetailCommand");
            tapBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            listView.Behaviors.Add(tapBehavior);

            var rightSwipeLoader = new RightSwipeTemplateLoader();
            rightSwipeLoader.parentValues = new object[] { RightSwipeTemplate, listView, pageLayout, this };
            rightSwipeLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)RightSwipeTemplate).LoadTemplate = rightSwipeLoader.LoadDataTemplate;
            listView.SetValue(listview.SfListView.RightSwipeTemplateProperty, RightSwipeTemplate);

            var itemLoader = new ItemTemplateLoader();
            itemLoader.parentValues = new object[] { itemTemplate, listView, pageLayout, this };
            itemLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = itemLoader.LoadDataTemplate;
            listView.SetValue(listview.SfListView.ItemTemplateProperty, itemTemplate);

            pageLayout.Children.Add(listView);

            popupView.SetValue(popuplayout.PopupView.AcceptButtonTextProperty, "Allow");
            popupView.SetValue(popuplayout.PopupView.AppearanceModeProperty, popuplayout.AppearanceMode.TwoButton);
            popupView.SetValue(popuplayout.PopupView.DeclineButtonTextProperty, "Deny");
            popupView.SetValue(popuplayout.PopupView.HeaderHeightProperty, 35);
            popupView.HeightRequest = 600;
            popupView.SetValue(popuplayout.PopupView.ShowCloseButtonProperty, false);
            popupView.WidthRequest = 500;

            var popupHeaderLoader = new PopupHeaderTemplateLoader();
            popupHeaderLoader.parentValues = new object[] { popupHeaderTemplate, popupView, Confirmation, pageLayout, this };
            popupHeaderLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)popupHeaderTemplate).LoadTemplate = popupHeaderLoader.LoadDataTemplate;
            popupView.SetValue(popuplayout.PopupView.HeaderTemplateProperty, popupHeaderTemplate);

            var popupContentLoader = new PopupContentTemplateLoader();
            popupContentLoader.parentValues = new object[] { popupContentTemplate, popupView, Confirmation, pageLayout, this };
            popupContentLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)popupContentTemplate).LoadTemplate = popupContentLoader.LoadDataTemplate;
            popupView.SetValue(popuplayout.PopupView.ContentTemplateProperty, popupContentTemplate);

            Confirmation.SetValue(popuplayout.SfPopupLayout.PopupViewProperty, popupView);
            pageLayout.Children.Add(Confirmation);

            Content = pageLayout;
        }
    }
}
