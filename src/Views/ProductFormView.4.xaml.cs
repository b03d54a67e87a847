/*
 * Supplies a Xamarin.Forms page with two item templates that each show one text property of an
 * item in a horizontal row. Both templates are built in property initializers, so they exist
 * before the constructor body runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductFormView : ContentPage
    {
        public ProductFormView()
        {
            InitializeComponent();
        }

        internal DataTemplate NameItemTemplate { get; } = CreateItemTemplate("Name");

        internal DataTemplate DescriptionItemTemplate { get; } = CreateItemTemplate("Description");

        private static DataTemplate CreateItemTemplate(string bindingPath)
        {
            // Each displayed item invokes this factory, so every item gets its own label and row.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // The path is resolved against each item's binding context.
                label.SetBinding(Label.TextProperty, new Binding(bindingPath));

                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { label }
                };
            });
        }
    }
}
