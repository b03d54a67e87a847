using Newtonsoft.Json;
using System.Collections.Generic;

namespace LorroTix.Extensions
{
    /// <summary>
    /// Copies a model into another type with the same member names (a REST model into its SQLite
    /// entity and back) through JSON; members the target lacks are dropped. Null gives null.
    /// </summary>
    public static class ModelConverter
    {
        public static TTo Convert<TTo, TFrom>(this TFrom model)
        {
            return model == null ? default(TTo) : JsonConvert.DeserializeObject<TTo>(JsonConvert.SerializeObject(model));
        }

        public static List<TTo> Convert<TTo, TFrom>(this IEnumerable<TFrom> list)
        {
            return list == null ? null : JsonConvert.DeserializeObject<List<TTo>>(JsonConvert.SerializeObject(list));
        }
    }
}
