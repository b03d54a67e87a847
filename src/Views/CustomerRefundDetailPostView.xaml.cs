using Refit;
using LorroTix.Localizations;
using LorroTix.Models.Common;
using LorroTix.Models.Reports;
using LorroTix.Models.NorveLor;
using LorroTix.Models.NorveLor.Payments;
using LorroTix.Services;
using LorroTix.ViewModels.ApplicationVariables;
using LorroTix.ViewModels.Base.Conditions;
using LorroTix.ViewModels.Base.Parameters;
using LorroTix.ViewModels.NorveLor.Assets;
using LorroTix.ViewModels.NorveLor.Core;
using LorroTix.ViewModels.NorveLor.Reports;
using LorroTix.Views.NorveLor.Reports;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerRefundDetailPostView : ContentPage
	{
		/// <summary>
		/// The constructor sets no BindingContext, yet every XAML binding, including SaveCommand
		/// and the validation messages, resolves against it.
		/// </summary>
		public CustomerRefundDetailPostView()
		{
			// Builds the compiled XAML tree and assigns the x:Name fields (autoComplete,
			// comboBox2, DocumentNumber), which stay null until this call returns.
			InitializeComponent();
		

        }

    }
}
