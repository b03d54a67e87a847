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
    /// Department Add and Edit ViewModel
    /// </summary>
    class DepartmentFormViewModel : ViewModelBase
    {
        #region Field

        private Department department;
        private readonly IDepartmentsService _departmentService;

        #endregion

        #region Constructor

        public DepartmentFormViewModel(IConnectionService connectionService, INavigationService navigationService,
           IDialogService dialogService, ISettingsService settingService, IDepartmentsService departmentService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The field has no initializer, so this always creates an empty Department.
            // InitializeAsync may later replace it in edit mode.
            department = department ?? new Department();
            _departmentService = departmentService;
        }

        #endregion

        #region Property

        /// <summary>Gets or sets the property that has been bound with a view Gripper control.</summary>
        public Department Department
        {
            get => department;
            set => SetProperty(ref department, value);
        }

        #endregion

        #region Command

        public ICommand SaveCommand => new Command(OnSaveDepartment);//Save data to the database.
        public ICommand CancelCommand => new Command(OnCancelDepartment); //Navigate back to the previous page.

        #endregion

        #region Method

        /// <summary>Navigate back to the previous page.</summary>
        private async void OnCancelDepartment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>Add or edit department using api and navigate back to the previous page</summary>
        private async void OnSaveDepartment()
        {
            // This dialog is not disposed by a using block, so each branch hides it explicitly.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // When validation fails, the dialog is hidden, IsBusy is cleared and nothing is sent.
            if (Department.ValidateProperties())
            {
                ResponseModel<Department> responseMessage;
                // An Id above 0 means an existing record, which is edited. 0 or less adds a new
                // one.
                if (Department.Id > 0)
                    responseMessage = await _departmentService.EditDepartment(Department);
                else
                    responseMessage = await _departmentService.AddDepartment(Department);

                // Both 201 Created and 200 OK are accepted, so one check covers add and edit.
                if (responseMessage.StatusCode == HttpStatusCode.Created || responseMessage.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // DepartmentsListViewModel subscribes to both message names and reloads its
                    // first page. The payload is the returned model, and it may be null.
                    MessagingCenter.Send<DepartmentFormViewModel, Department>(this, (Department.Id > 0) ? "UpdateDepartment" : "AddDepartment", responseMessage?.Model);
                    // The message is sent before navigating back, so the list starts reloading
                    // first.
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
                PageTitle = "Add Department";
                if (data != null)
                {
                    PageTitle = "Edit Department";
                    // A fresh copy is fetched by Id instead of using the passed object. A null
                    // response or model falls back to the passed object.
                    var responseMessage = await _departmentService.GetDepartment(((Department)data).Id);
                    Department = responseMessage?.Model ?? (Department)data;
                }
            }
        }
        #endregion
    }
}
