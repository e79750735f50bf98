// Stand-in for the Microsoft.Http client library, which NuGet does not serve: values written and read as
// DataContractSerializer XML, the format that a WCF WebGet or WebInvoke operation takes and returns by default.
using System.IO;
using System.Runtime.Serialization;

namespace Microsoft.Http
{
    public static class DataContractExtensions
    {
        public static HttpContent CreateDataContract<T>(this T value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, value);
                return new HttpContent(stream.ToArray(), "application/xml; charset=utf-8");
            }
        }

        public static T ReadAsDataContract<T>(this HttpContent content)
        {
            using (var stream = new MemoryStream(content.Body))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }
    }
}
