/*
 * Builds a page whose layout comes from compiled XAML, plus a static factory for a data template
 * used to show a sort icon. Each view the template creates is a padded grid holding a
 * white-outlined frame around a blue tile. An image centered in the tile takes its source from the
 * item's "SortIcon" binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPostView : ContentPage
    {
        public ExpenseDetailPostView()
        {
            InitializeComponent();
        }

        private static DataTemplate CreateSortIconTemplate()
        {
            // Passing the method itself lets the template build a separate view tree each time it
            // is applied.
            return new DataTemplate(CreateSortIconView);
        }

        private static object CreateSortIconView()
        {
            var root = new Grid
            {
                Margin = new Thickness(1),
                Padding = new Thickness(2)
            };

            bool hasShadow;
            // Only Android and UWP get a shadowed frame; every other platform gets a flat one.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.UWP:
                    hasShadow = true;
                    break;
                default:
                    hasShadow = false;
                    break;
            }

            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1, 10, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2f,
                HasShadow = hasShadow
            };
            frame.SetValue(Frame.OutlineColorProperty, Color.White);

            var tile = new Grid
            {
                Padding = new Thickness(10, 10, 10, 10),
                BackgroundColor = Color.FromRgb(0, 158, 218),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var iconHolder = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var icon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            // The path is resolved against each templated item's binding context.
            icon.SetBinding(Image.SourceProperty, "SortIcon");

            // The centered holder keeps the 28×28 icon in the middle of the filled tile.
            iconHolder.Children.Add(icon);
            tile.Children.Add(iconHolder);
            frame.Content = tile;
            root.Children.Add(frame);
            return root;
        }
    }
}
