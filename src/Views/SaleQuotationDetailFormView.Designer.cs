#pragma warning disable 1591

namespace LorroTix.Views {
    using Xamarin.Forms;
    public partial class SaleQuotationDetailFormView : global::Xamarin.Forms.ContentPage {
        
        private sealed class TaxesPopupTitleTemplate {
            internal object[] parentValues;
            internal SaleQuotationDetailFormView root;

            public TaxesPopupTitleTemplate() {
            }

            internal object LoadDataTemplate() {
                global::Xamarin.Forms.StackLayout rootLayout = new global::Xamarin.Forms.StackLayout();
                rootLayout.Padding = new global::Xamarin.Forms.Thickness(20.0, 10.0, 0.0, 0.0);
                rootLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                rootLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                global::Xamarin.Forms.Label titleLabel = new global::Xamarin.Forms.Label();
                titleLabel.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                titleLabel.FontSize = 19.0;
                titleLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                titleLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                titleLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "TaxesPopupTitle");
                titleLabel.TextColor = global::Xamarin.Forms.Color.Black;
                rootLayout.Children.Add(titleLabel);
                return rootLayout;
            }
        }

        private sealed partial class DataTemplateLoader {
            internal object[] parentValues;
            internal SaleQuotationDetailFormView root;

            public DataTemplateLoader() {
            }
        }
    }
}
#pragma warning restore 1591
