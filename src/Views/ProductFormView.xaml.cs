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
        }
        #endregion
    }
}
