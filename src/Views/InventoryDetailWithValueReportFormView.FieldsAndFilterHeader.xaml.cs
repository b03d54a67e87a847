namespace LorroTix.Views{
	using System.Linq.Expressions;
	using Xamarin.Forms;
	using System.CodeDom.Compiler;
	using Xamarin.Forms.Xaml;
	using Syncfusion.SfDataGrid.XForms;
	using Syncfusion.SfDataGrid.XForms.DataPager;

	[XamlFilePathAttribute("Views\\Reports\\InventoryDetailWithValue\\InventoryDetailWithValueReportFormView.xaml")]
	public partial class InventoryDetailWithValueReportFormView : Xamarin.Forms.ContentPage {
		
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Xamarin.Forms.ContentPage InventoryDetailWithValueReportForm;
		
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Syncfusion.XForms.Buttons.SfButton fullScreenPopupButton;
		
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Syncfusion.SfDataGrid.XForms.SfDataGrid dataGrid;
		
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;
		
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Syncfusion.XForms.PopupLayout.SfPopupLayout FullScreenDialog;
		
		private void __InitComponentRuntime() {
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(InventoryDetailWithValueReportFormView));
			InventoryDetailWithValueReportForm = NameScopeExtensions.FindByName<ContentPage>(this, "InventoryDetailWithValueReportForm");
			fullScreenPopupButton = NameScopeExtensions.FindByName<Syncfusion.XForms.Buttons.SfButton>(this, "fullScreenPopupButton");
			dataGrid = NameScopeExtensions.FindByName<Syncfusion.SfDataGrid.XForms.SfDataGrid>(this, "dataGrid");
			dataPager = NameScopeExtensions.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>(this, "dataPager");
			FullScreenDialog = NameScopeExtensions.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>(this, "FullScreenDialog");
		}
		
		private DataTemplate CreateFilterHeaderTemplate() {
			return new DataTemplate(() => {
				var filterLabel = new Label {
					Text = "Filter ",
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Start,
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				};
				var filterLayout = new StackLayout {
					Padding = new Thickness(10, 10, 0, 0)
				};
				filterLayout.Children.Add(filterLabel);
				return filterLayout;
			});
		}
	}
}
