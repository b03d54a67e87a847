/*
 * Defines two row templates for the page's list views, kept as private fields of the partial page
 * class. Each builds a horizontal StackLayout holding a single label whose text is bound to one
 * property of the row's item.
 */
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        #region DataTemplate
        /// <summary>
        /// The lambda runs each time a row is created, so every row gets its own layout and label
        /// rather than sharing one instance.
        /// </summary>
        private DataTemplate partyTabListViewHeaderItemTemplate = new DataTemplate(() =>
        {
            StackLayout mainStackLayout = new StackLayout();
            mainStackLayout.Padding = new Thickness(2, 0, 0, 2);
            mainStackLayout.Orientation = StackOrientation.Horizontal;

            Label crModeLabel = new Label();
            crModeLabel.Margin = new Thickness(10, 0, 0, 0);
            // The path is resolved against each row's binding context, so the bound item must
            // expose Name for text to appear.
            crModeLabel.SetBinding(Label.TextProperty, "Name");
            crModeLabel.VerticalOptions = LayoutOptions.Center;
            crModeLabel.WidthRequest = 500;

            mainStackLayout.Children.Add(crModeLabel);
            return mainStackLayout;
        });

        /// <summary>
        /// Identical layout to the template above except for the binding path, so a layout change
        /// must be made in both.
        /// </summary>
        private DataTemplate itemTabListViewHeaderItemTemplate = new DataTemplate(() =>
        {
            StackLayout mainStackLayout = new StackLayout();
            mainStackLayout.Padding = new Thickness(2, 0, 0, 2);
            mainStackLayout.Orientation = StackOrientation.Horizontal;

            Label crModeLabel = new Label();
            crModeLabel.Margin = new Thickness(10, 0, 0, 0);
            crModeLabel.SetBinding(Label.TextProperty, "Description");
            crModeLabel.VerticalOptions = LayoutOptions.Center;
            crModeLabel.WidthRequest = 500;

            mainStackLayout.Children.Add(crModeLabel);
            return mainStackLayout;
        });
        #endregion
    }
}
