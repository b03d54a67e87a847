/*
 * Holds only a From bound; when unset it is default(T), for example DateTime.MinValue.
 */
using System;

namespace LorroTix.Models
{
    public class FilterRange<T>
    {
        public T From { get; set; }
    }
}
