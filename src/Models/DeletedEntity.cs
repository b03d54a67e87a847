/*
 * Holds only an integer Id and declares no other members.
 */
using System;

namespace LorroTix.Models
{
    public class DeletedEntity
    {
        public int Id { get; set; }
    }
}
