using System.IO;
using System.Net;
using System.Text;

namespace Tests
{
    /// <summary>
    /// The started site: .ci/run runs it under the IIS stand-in (stubs/SiteHost) on
    /// 127.0.0.1:18080, over the SQL Server stand-in.
    /// </summary>
    internal static class Site
    {
        public const string Address = "http://127.0.0.1:18080/api/";

        public static string Post(string path, string contentType, string body, out HttpWebResponse response)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Address + path);
            request.Method = "POST";
            request.ContentType = contentType;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Posts a JSON body and gives back the reply's text.
        /// </summary>
        public static string PostJson(string path, string body)
        {
            HttpWebResponse response;
            return Post(path, "application/json", body, out response);
        }
    }
}
