using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.XForms.Border;

using LorroTix;
using LorroTix.Base;
using LorroTix.Helpers;
using LorroTix.Models.ApiVersions;
using LorroTix.ViewModels;


namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	/// <summary>
	/// CustomerRefundPostView des détails de client de remboursement.
	/// </summary>
	public partial class CustomerRefundPostView : ContentPage
	{
	}
}
