using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Designation Add and Edit ViewModel
    /// </summary>
    class DesignationFormViewModel : ViewModelBase
    {
        #region Field

        private Designation designation;
        private readonly IDesignationsService _designationService;

        #endregion

        #region Constructor

        public DesignationFormViewModel(IConnectionService connectionService, INavigationService navigationService,
           IDialogService dialogService, ISettingsService settingService, IDesignationsService designationService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The field has no initializer, so this always creates an empty Designation.
            // InitializeAsync may later replace it in edit mode.
            designation = designation ?? new Designation();
            _designationService = designationService;
        }

        #endregion

        #region Property

        /// <summary>Gets or sets the property that has been bound with a view Gripper control.</summary>
        public Designation Designation
        {
            get => designation;
            set => SetProperty(ref designation, value);
        }

        #endregion

        #region Command

        public ICommand SaveCommand => new Command(OnSaveDesignation);//Save data to the database.
        public ICommand CancelCommand => new Command(OnCancelDesignation); //Navigate back to the previous page.

        #endregion

        #region Method

        /// <summary>Navigate back to the previous page.</summary>
        private async void OnCancelDesignation()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>Add or edit designation using api and navigate back to the previous page</summary>
        private async void OnSaveDesignation()
        {
            // This dialog is not disposed by a using block, so each branch hides it explicitly.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // When validation fails, the dialog is hidden, IsBusy is cleared and nothing is sent.
            if (Designation.ValidateProperties())
            {
                ResponseModel<Designation> responseMessage;
                // An Id above 0 means an existing record, which is edited. 0 or less adds a new
                // one.
                if (Designation.Id > 0)
                    responseMessage = await _designationService.EditDesignation(Designation);
                else
                    responseMessage = await _designationService.AddDesignation(Designation);

                // Both 201 Created and 200 OK are accepted, so one check covers add and edit.
                if (responseMessage.StatusCode == HttpStatusCode.Created || responseMessage.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name follows the Id: "UpdateDesignation" for existing records,
                    // "AddDesignation" otherwise. The payload may be null.
                    MessagingCenter.Send<DesignationFormViewModel, Designation>(this, (Designation.Id > 0) ? "UpdateDesignation" : "AddDesignation", responseMessage?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // ResponseError takes priority. Otherwise Errors are joined with commas, for
                    // example ["A","B"] becomes "A,B".
                    if (responseMessage.ResponseError != null || responseMessage.Errors != null)
                        _dialogService.ShowToast(responseMessage.ResponseError != null ? responseMessage.ResponseError : string.Join(",", responseMessage.Errors?.ToList()));
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>To read data from the content application.</summary>
        /// <param name="data">Data as object.</param>
        /// <returns>Represents the task.</returns>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                // Null data means add mode and keeps this title.
                PageTitle = "Add Designation";
                if (data != null)
                {
                    PageTitle = "Edit Designation";
                    // Unlike the department form, nothing is fetched here. The form binds to the
                    // very object the caller passed, so edits change that instance.
                    Designation = (Designation)data;
                }
            }
        }
        #endregion
    }
}
