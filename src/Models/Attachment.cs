using System;
using Refit;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class Attachment
    {
        public List<StreamPart> Files { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Source { get; set; }

        public int? SourceId { get; set; }
    }
}
