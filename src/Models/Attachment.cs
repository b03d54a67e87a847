/*
 * A file attachment. Files carries Refit stream parts for upload, and Source with SourceId names
 * the record it belongs to.
 */
using System;
using System.Collections.Generic;
using Refit;

namespace LorroTix.Models
{
    public class Attachment
    {
        public List<StreamPart> Files { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Source { get; set; }

        public int? SourceId { get; set; }
    }
}
