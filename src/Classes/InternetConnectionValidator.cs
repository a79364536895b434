/*
 * Checks connectivity by sending an HTTP HEAD request to a fixed public URL and logging the
 * outcome through the Burn engine. The method returns true only when the response status is 200
 * OK.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Net;

namespace Wix.Jallavex.Setup.UI.Classes
{
    public class InternetConnectionValidator
    {
        #region Public Methods

        public static bool IsInternetConnectionAvailable(Engine engine)
        {
            return TestHeadRequest("http://www.google.com", engine);
        }

        #endregion

        #region Private Help Methods

        private static bool TestHeadRequest(string url, Engine engine)
        {
            var testHeadRequest = (HttpWebRequest)WebRequest.Create(url);
            // Limits the blocking wait for a response to ten seconds.
            testHeadRequest.Timeout = 10000; //ms
            testHeadRequest.Method = "HEAD";
            try
            {
                using (var response = (HttpWebResponse)testHeadRequest.GetResponse())
                {
                    // Success codes other than 200, such as 204, also count as unreachable.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        engine.Log(LogLevel.Standard, "URL not reachable: " + url);
                        return false;
                    }
                    engine.Log(LogLevel.Standard, "URL reachable: " + url);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Failures such as name resolution errors, timeouts or error status codes raised
                // as exceptions are logged and reported as false.
                engine.Log(LogLevel.Standard, "SendTestHeadRequest exception: " + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
