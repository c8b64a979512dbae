using Newtonsoft.Json;

namespace PeltaLin.Infrastructure.Data
{
    public static class JsonHelper
    {
        /// <summary>The object as JSON text; references back to an enclosing object are left out.</summary>
        public static string ToJson(object data)
        {
            return JsonConvert.SerializeObject(data, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
    }
}
