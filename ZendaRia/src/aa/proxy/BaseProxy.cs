/*
 * Static helpers that send either an HTTP GET or a SOAP POST and return the response body as a
 * string. Each call creates and disposes its own HttpClient.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ZendaRia.aa.proxy
{
    internal class BaseProxy
    {

        //Http-Aufruf 
        public static async Task<string> callUrl(string url)
        {
            // new Uri throws UriFormatException for a malformed or relative address before any
            // request goes out.
            Uri uri = new Uri(url);
            using (var httpClient = new HttpClient())
            {
                using (var response = await httpClient.GetAsync(uri))
                {
                    // The body is read whatever the status code, so error responses also come back
                    // as text.
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }




        //SoapAufruf
        public static async Task<string> callSoap(string url, string soapAction, string requestString)
        {
            Uri uri = new Uri(url);
            using (var httpClient = new HttpClient())
            {
                // The header sits on the client's defaults, which here cover just this one request
                // because the client lives only for this call.
                httpClient.DefaultRequestHeaders.Add("SOAPAction", soapAction);
                // The request body is sent as UTF-8 with content type text/xml.
                var soapRequest = new StringContent(requestString, Encoding.UTF8, "text/xml");

                using (var response = await httpClient.PostAsync(uri, soapRequest))
                {
                    return await response.Content.ReadAsStringAsync();
                }
            }


        }
    }
}
