using CrossPlatform.Logging;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;

namespace CrossPlatform.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Encodes any object type as a JSON string.  
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectToJsonify"></param>
        /// <returns>A json encoded string</returns>
        public static String EncodeJson<T>(this T objectToJsonify)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            var memoryStream = new MemoryStream();
            serializer.WriteObject(memoryStream, objectToJsonify);
            memoryStream.Position = 0;

            return new StreamReader(memoryStream).ReadToEnd();

        }
    }
}
