using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfComboBox.XForms;

using LorroTix.Data;
using Xamarin.Essentials;


namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpensePostView: ContentPage
	{
	}
}
