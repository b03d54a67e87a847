/*
 * Adds a constructor taking a parent view to this partial ContentPage class.
 */
using Xamarin.Forms;
namespace LorroTix.Views
{
    public partial class CustomerPaymentPostView : ContentPage
    {
        public CustomerPaymentPostView(View _parent)
        {
        }
    }
}
