namespace LorroTix.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Acr.UserDialogs;

    using LorroTix.ViewModels;
    using LorroTix.Models;
    using LorroTix.Common;
    using Syncfusion.SfDataGrid.XForms;
    using Syncfusion.SfListView.XForms;
    using Syncfusion.SfChart.XForms;
    	using CalculationEngine;
	using System.Dynamic;

    public partial class SaleQuotationFormView : ContentPage
    {
	}
}
