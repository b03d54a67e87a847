/*
 * Combines asynchronous company listing, creation and a Pull that reports a success flag with
 * synchronous user checks, clearing of tables, currency lookup by int and branch lookup by Guid.
 */
using LorroTix.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICompanyService
    {
        Task<ResponseModel<Company>> GetAllCompanies(bool forceLoad = false);
        Task<ResponseModel<Company>> GetAllCompaniesAPi();
        Task<bool> Pull();
        bool IsUserExist(string email);
        void AddUser(string email);
        /// <summary>
        /// Adding a company returns TempCompanyModel rather than Company.
        /// </summary>
        Task<ResponseModel<TempCompanyModel>> AddNewCompany(Company model);
        void DeleteAlltable();
        Currency GetCurrency(int id);
        List<Branch> GetBranches(Guid id);
    }
}
