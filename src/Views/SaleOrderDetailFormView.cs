namespace LorroTix.Views {

    public partial class SaleOrderDetailFormView : global::Xamarin.Forms.ContentPage {
    }
}
