/*
 * Runs a sale order form page. The constructor keeps the document entry, shows only the image
 * buttons whose command parameter appears in its icon list, and passes focus from tmp to MaskDate.
 * Each time the page appears, it fills the date fields, loads the view model, rebuilds the buttons
 * for the view model's mode and sets the title.
 */
using System;

using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using Syncfusion.SfPopupLayout.XForms;

using LorroTix.Models;
using LorroTix.Services;

using System.ComponentModel.DataAnnotations;
using System.Linq;
using Syncfusion.SfComboBox.XForms;
using LorroTix.Extensions;
using LorroTix.ViewModels;
using LorroTix.Interfaces;

namespace LorroTix.Views
{
	public partial class SaleOrderFormView : ContentPage
	{
		private string _docEntry;

public SaleOrderFormView (string DOC_ENTRY)
		{
			InitializeComponent ();
			_docEntry = DOC_ENTRY;
			string ICON = "cloud,gear,cloud-upload,cloud-download,edit,delete,apply,undo,cancel";
			for ( int i = 0; i < GridButtons.Children.Count; i++ )
			{
				if ( GridButtons.Children[i].GetType() == typeof(ImageButton) )
				{
					// Contains is a substring test on the comma-joined text, so a parameter such
					// as "cloud" also matches inside "cloud-upload".
					GridButtons.Children[i].IsVisible = ICON.Contains((string) ((ImageButton) GridButtons.Children[i]).CommandParameter) ;
				}
			}
			
			// Focus that lands on tmp is passed straight on to MaskDate, so tmp never keeps focus.
			tmp.Focused += HandleFocused;
			on_render();
		}

		void HandleFocused(object sender, FocusEventArgs e)
		{
			tmp.Unfocus();
			MaskDate.Focus();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			DateTime now = new DateTime();
			now = DateTime.Now;
			var vm = BindingContext as SaleOrderFormViewModel;
			maskyear.Text = now.Year.ToString();
			var maskdate = now.ToString("d/M/yyyy");
			MaskDate.Text = maskdate;
			// A null entry loads as "0". The modus read next is set by this load and decides which
			// buttons appear.
			vm.load(_docEntry ?? "0");
			var modus = vm.modus;//Get MODUS edit or new
			GridButtons.Children.CreateButtonsActivity(ICON,modus);
			GridButtons.Children[8].BackgroundColor = Color.FromHex("#FF8C00");
			Title = DISPLAY_NAME + " - " + short_database();			
		}
	}
}
