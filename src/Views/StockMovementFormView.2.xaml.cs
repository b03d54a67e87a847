/*
 * Builds the stock movement form in code: cancel and save toolbar commands, plus a swipeable
 * details list whose swipe and tap events invoke bound commands.
 */
using System.Collections.Generic;
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class StockMovementFormView : ContentPage
    {
        private void InitializeComponent()
        {
            StockMovementForm = this;
            if (StyleId == null)
            {
                StyleId = "StockMovementForm";
            }
            listView = new SfListView { StyleId = "listView" };
            RightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);

            SetBinding(TitleProperty, "PageTitle");

            var cancelItem = new ToolbarItem { Text = "Cancel" };
            cancelItem.SetBinding(MenuItem.CommandProperty, "CancelCommand");
            cancelItem.SetValue(MenuItem.IconProperty, CreateUwpIcon("cancel.png"));
            ToolbarItems.Add(cancelItem);

            var saveItem = new ToolbarItem { Text = "Save" };
            saveItem.SetBinding(MenuItem.CommandProperty, "SaveCommand");
            saveItem.SetValue(MenuItem.IconProperty, CreateUwpIcon("save.png"));
            ToolbarItems.Add(saveItem);

            listView.AllowSwiping = true;
            listView.AutoFitMode = AutoFitMode.DynamicHeight;
            listView.FocusBorderThickness = new Thickness(0);
            listView.IsScrollBarVisible = false;
            listView.IsStickyHeader = false;
            listView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100;
            listView.ItemSpacing = new Thickness(0);
            listView.SetBinding(SfListView.ItemsSourceProperty, "StockMovement.StockMovementDetails");
            listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200;
            listView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100;
            listView.HeaderTemplate = new DataTemplate(LoadHeaderTemplate);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            swipeBehavior.EventArgsConverter = (IValueConverter)FindStaticResource("LocalSyncfusionListConverter");
            swipeBehavior.EventName = "Swiping";
            listView.Behaviors.Add(swipeBehavior);

            var tapBehavior = new EventToCommandBehavior();
            tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "StockMovementDetailCommand");
            tapBehavior.EventArgsConverter = (IValueConverter)FindStaticResource("LocalSyncfusionListConverter");
            tapBehavior.EventName = "ItemTapped";
            listView.Behaviors.Add(tapBehavior);

            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(LoadItemTemplate);

            Content = listView;
        }

        private static FileImageSource CreateUwpIcon(string file)
        {
            var icon = new OnPlatform<FileImageSource>();
            // Only UWP gets the icon file; other platforms get no value.
            icon.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = file });
            return icon;
        }

        private object FindStaticResource(string key)
        {
            // Page resources take precedence over application-wide ones with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
