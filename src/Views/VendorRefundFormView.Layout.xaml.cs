/*
 * Builds the refund page in code as a swipeable, multi-select list bound to the binding context's
 * refund detail lines, with header, item, footer and right-swipe templates. Swipes and item taps
 * reach commands through behaviors.
 */
using Syncfusion.ListView.XForms;
using LorroTix.Behaviors;
using LorroTix.ViewModels;
using LorroTix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class VendorRefundFormView : ContentPage
    {
        private VendorRefundFormView VendorRefundForm;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// Builds in code what XAML would declare.
        /// </summary>
        private void InitializeComponent()
        {
            VendorRefundForm = this;
            listView = new SfListView();

            this.SetBinding(TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            listView.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
            listView.AllowSwiping = true;
            listView.AutoFitMode = AutoFitMode.DynamicHeight;
            listView.FocusBorderThickness = new Thickness(0);
            listView.IsScrollBarVisible = false;
            listView.IsStickyHeader = false;
            listView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100;
            listView.ItemSpacing = new Thickness(0);
            listView.SetBinding(SfListView.ItemsSourceProperty, "VendorRefund.VendorRefundDetails");
            listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
            listView.Style = (Style)FindStaticResource("SfListView");
            listView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200;
            listView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100;

            listView.HeaderTemplate = new DataTemplate(LoadHeaderTemplate);

            listView.Behaviors.Add(CreateEventToCommandBehavior("Swiping", "SwipeCommand"));
            listView.Behaviors.Add(CreateEventToCommandBehavior("ItemTapped", "VendorRefundDetailCommand"));

            RightSwipeTemplate = CreateSwipeTemplate(listView);
            listView.RightSwipeTemplate = RightSwipeTemplate;

            listView.ItemTemplate = new DataTemplate(new RefundLineTemplate().LoadDataTemplate);
            listView.FooterTemplate = new DataTemplate(new TotalsTemplate().LoadDataTemplate);

            Content = listView;
        }

        private EventToCommandBehavior CreateEventToCommandBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior();
            // The command is bound by path, so it resolves against the behavior's binding context,
            // not a fixed object.
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            behavior.EventArgsConverter = (IValueConverter)FindStaticResource("LocalSyncfusionListConverter");
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            return behavior;
        }

        /// <summary>
        /// Page resources take precedence over application resources. A key found in neither
        /// returns null, so the casts at the call sites yield a null style or converter rather than
        /// throwing.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
