/*
 * Fetches the text body of a URL using HTTP Basic authentication and returns it as a string.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace PredictionAPI.FileReader
{
    public static class PropertyReader
    {
        public static string Read(string url, string username, string password)
        {
            Uri uri = new Uri(url);
            string output;
            var webRequest = WebRequest.Create(uri) as HttpWebRequest;
            // Joins the credentials with a colon, ASCII-encodes them and Base64-encodes the
            // result, so username "u" and password "p" send "Basic dTpw".
            var authInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
            webRequest.Headers.Add("Authorization", "Basic " + authInfo);
            // Non-success status codes make GetResponse throw WebException, so only successful
            // bodies are read.
            using (var response = webRequest.GetResponse() as HttpWebResponse)
            {
                var sr = new StreamReader(response.GetResponseStream());
                output = sr.ReadToEnd();
            }
            return output;
        }
    }
}
