/*
 * Bindable designation holding an Id and a Name, with each setter passing its field by ref to
 * BaseModel's SetProperty.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class Designation : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string name;

        /// <summary>
        /// A Name that is null, empty or whitespace only fails with this message under
        /// DataAnnotations validation.
        /// </summary>
        [Required(ErrorMessage = "Name is required.")]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
    }
}
