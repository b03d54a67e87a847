/*
 * Code-behind for a XAML page whose constructor only loads its compiled markup.
 */
using LorroTix.ViewModels;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MenuView : ContentPage
  {

    public MenuView()
    {
      // Builds the page's controls from XAML compiled at build time.
      InitializeComponent();
    }

  }
}
