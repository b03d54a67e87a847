using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductFormView : ContentPage
    {
        #region Constructors   
        public ProductFormView()
        {            
            // Must run first: XAML-named controls stay null until it completes.
            InitializeComponent();
            // The XAML's templates of the sale taxes list are empty: the cells come from the pieces.
            saleTaxesListView.ItemTemplate = CreateAppliedTaxTemplate();
            saleTaxesListView.LeftSwipeTemplate = new DataTemplate(LoadDataTemplate);
            saleTaxesListView.RightSwipeTemplate = new DataTemplate(LoadDeleteDataTemplate);
            saleTaxesPopupLayout.PopupView.HeaderTemplate = CreateTaxesPopupHeaderTemplate();
            // The purchase taxes list, as the sale taxes one: its cells from the TaxCell piece, its swipe cells
            // from the PurchaseTaxSwipes piece.
            purchaseTaxesListView.ItemTemplate = CreateAppliedTaxTemplate();
            LoadPurchaseTaxSwipeTemplates();
            purchaseTaxesPopupLayout.PopupView.HeaderTemplate = CreateTaxesPopupHeaderTemplate();
        }
        #endregion
    }
}
