using System;
using System.Web;

    /// <summary>
    /// Helper class to Parse the Cookies from Client side 
    /// </summary>
    class CookieParser
    {
        /// <summary>
        /// Gets Widget Settings From cookie
        /// </summary>
        /// <param name="request">Page Request</param>
        /// <param name="widgetName">Widget Name</param>
        /// <param name="RT">Reporting Timespan</param>
        /// <param name="SDF">Savings In Day and Year Format</param>
        /// <returns>True if sucessfully retrieved value else false</returns>
        internal static bool GetWidgetSettings(HttpRequest request, string widgetName, out int RT, out int SDF)
        {
            // The outputs are set to 0 first, so callers get zeros whenever the method returns
            // false.
            bool ret = false;
            RT = 0;
            SDF = 0;

            try
            {
                // A missing cookie makes the indexer return null; the NullReferenceException that
                // follows is caught below and the method returns false.
                string req = request.Cookies[widgetName].Value;

                //Does Cookie exists?
                if (!string.IsNullOrEmpty(req))
                {
                    req = Uri.UnescapeDataString(request.Cookies[widgetName].Value);
                    string[] indSet = req.Split('&');
                    // The expected value is "key:RT&key:SDF". The text after each first colon must
                    // be a whole number; a bad format throws and is swallowed, though RT may
                    // already have been set by then.
                    RT = int.Parse(indSet[0].Substring(indSet[0].IndexOf(':') + 1));
                    SDF = int.Parse(indSet[1].Substring(indSet[1].IndexOf(':') + 1));
                    ret = true;
                }
            }
            catch
            {
            }

            return ret;
        }
    }
