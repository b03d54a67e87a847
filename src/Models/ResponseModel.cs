using System.Collections.Generic;
using System.Net;

namespace LorroTix.Models
{
    /// <summary>
    /// What a service hands back from a request or the local database: the entity (Model) or the
    /// rows (ModelList, with RecordCount the total across all pages), the raw body for plain
    /// text answers (JsonResult), and the HTTP status. On failure ResponseError holds the error
    /// body, or Errors the messages, and both stay null on success.
    /// </summary>
    public class ResponseModel<T>
    {
        public T Model { get; set; }

        public List<T> ModelList { get; set; }

        public int RecordCount { get; set; }

        public string JsonResult { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string ReasonPhrase { get; set; }

        public string ResponseError { get; set; }

        public IEnumerable<string> Errors { get; set; }
    }
}
