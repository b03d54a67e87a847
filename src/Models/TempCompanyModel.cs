/*
 * Wraps a single Company reference in an object of its own.
 */
using System;

namespace LorroTix.Models
{
    public class TempCompanyModel
    {
        public Company Company { get; set; }
    }
}
