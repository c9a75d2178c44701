/*
 * Sends one HTTP GET request with Basic credentials to a camera's web server and writes the status
 * code and response body to the console, for logging only.
 */
using System;
using System.Net;
using System.IO;

namespace NVRClient.Ptz
{
    public class HtmlCmd
    {
        public Camera camera { get; set; }
        public HtmlCmd()
        {
        }

        public void Send_Get(Camera camera, string cmd)
        {
            string url = "http://" + camera.Ip;

            if (camera.Port != 80)
            { 
                url += ":" + camera.Port.ToString(); 
            }

            string uri = cmd[0] == '/' ? cmd : ('/' + cmd);

            HttpWebResponse response = null;
            HttpWebRequest request = WebRequest.Create(url + uri) as HttpWebRequest;

            request.Method = "GET";
            request.PreAuthenticate = true;

            // The credentials are registered for the exact request URI and only for Basic
            // authentication.
            CredentialCache cache = new CredentialCache();
            cache.Add(new Uri(url + uri), "Basic", new NetworkCredential(camera.Id, camera.Pw, ""));
            request.Credentials = cache;

            try
            {
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (UriFormatException ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream);
                Console.WriteLine(response.StatusCode.ToString());
                Console.WriteLine(reader.ReadToEnd());

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Closes the response and aborts the request so the connection is released.
            if (response != null)
            {
                response.Close();
                response = null;
            }

            if (request != null)
            {
                request.Abort();
                request = null;
            }

        }
    }
}
