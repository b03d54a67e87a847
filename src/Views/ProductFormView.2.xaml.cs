/*
 * Loads the page's XAML and groups the VariantList rows by each Variant's Group value. A helper
 * builds a bold, wrapping popup header whose text binds to TaxesPopupTitle.
 */
using LorroTix.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class ProductFormView : ContentPage
    {
        public ProductFormView ()
        {
            InitializeComponent ();
            // Must follow InitializeComponent, which creates VariantList. The key selector casts
            // every item to Variant, so an item of any other type throws InvalidCastException.
            VariantList.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "Group",
                KeySelector = ((object obj1) =>
                {
                    Variant p = (Variant)obj1;
                    return p.Group;
                })
            });
        }

        private DataTemplate CreateTaxesPopupHeaderTemplate ()
        {
            // The factory runs once for each instantiation, so every header gets its own Label and
            // StackLayout.
            return new DataTemplate(() =>
            {
                var title = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black
                };
                // The path string resolves against the inherited binding context at runtime.
                title.SetBinding(Label.TextProperty, "TaxesPopupTitle");

                return new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { title }
                };
            });
        }
    }
}
