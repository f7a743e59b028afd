/*
 * Calls a translation web API. Each request first makes sure a bearer token exists, then builds a
 * GET URL from the configured base URI, the URL-encoded text and the locale codes. It reads the
 * XML reply and returns its text content. The token comes from a POST to the token URI with the
 * client secret appended. Proxy settings apply to both the token and the translation requests.
 * Failures in Translate and Detect are rethrown as BotException with a ChatResponses template
 * filled in.
 */
using ZenleNo.Helpers;
using Common.Utilities;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Xml;

namespace ZenleNo.Translator
{
    public class Translator
    {
        internal string Token { get; set; }
        /// <summary>
        /// Static, so it is shared by all instances while Token is not. A new instance therefore
        /// always fetches a token, whatever TokenDate says.
        /// </summary>
        private static DateTime TokenDate;

        internal Translator()
        {
        }

        public async Task<string> Translate(string inputText, string inputLocale, string outputLocale)
        {
            try
            {
                await RefreshToken();

                // Call Translator Text API

                const string uri = @"{0}Translate?text={1}&from={2}&to={3}";


                // The base URI is joined to "Translate" without a separator, so it must already
                // end with the path separator. Only the text is encoded, e.g. "a b" becomes "a+b".
                // The locale codes are inserted as they are.
                string requestUri = string.Format(uri, Settings.GetTranslatorUri(), HttpUtility.UrlEncode(inputText), inputLocale, outputLocale);

                // The HTTP call itself runs synchronously. Only the token refresh is awaited.
                return GetWebResponse(requestUri);
            }
            catch (Exception ex)
            {
                // The array becomes the params args for {0}..{2} in TranslateException, in the
                // order text, source locale, target locale.
                throw new BotException(ChatResponses.TranslateException, ex, new[] { inputText, inputLocale, outputLocale });
            }
        }

        internal async Task<string> Detect(string input)
        {
            try
            {
                await RefreshToken();

                // Call Translator Text API

                const string uri = @"{0}Detect?text={1}";

                string requestUri = string.Format(uri, Settings.GetTranslatorUri(), HttpUtility.UrlEncode(input));

                return GetWebResponse(requestUri);
            }
            catch (Exception ex)
            {
                throw new BotException(ChatResponses.DetectException, ex, input);
            }
        }

        private string GetWebResponse(string requestUri)
        {
            WebRequest translationWebRequest = WebRequest.Create(requestUri);

            if (Settings.EnableProxy())
                translationWebRequest.Proxy = Settings.GetProxy();

            // The token string returned by GetTokenForTranslator is sent exactly as it was read
            // from the token response body.
            translationWebRequest.Headers.Add("Authorization", "Bearer " + Token);

            var encode = System.Text.Encoding.GetEncoding("utf-8");

            using (WebResponse response = translationWebRequest.GetResponse())
            using (StreamReader translatedStream = new StreamReader(response.GetResponseStream(), encode))
            {
                System.Xml.XmlDocument xmlResponse = new System.Xml.XmlDocument();
                // A null XmlResolver stops the parser from fetching external entities or DTDs
                // named in the response.
                xmlResponse.XmlResolver = null;

                xmlResponse.LoadXml(translatedStream.ReadToEnd());

                // InnerText joins all text nodes of the document. For a reply holding a single
                // string element, that is the translated text or detected language code.
                return xmlResponse.InnerText;
            }
        }

        internal async Task<string> GetTokenForTranslator()
        {
            try
            {
                // Get Client Token from Azure Market Place. Client Token is valid for 10 Minutes. Check documentation https://www.microsoft.com/en-us/translator/getstarted.aspx
                using (var client = GetHttpClient())
                {
                    // The secret is concatenated directly onto the token URI, so that URI must end
                    // exactly where the secret belongs.
                    var tokenURI = Settings.GetTokenUri() + Settings.GetTranslatorClientSecret();

                    // A new HttpRequestMessage has null Content, so this is a POST with no body.
                    var response = await client.PostAsync(tokenURI, new HttpRequestMessage().Content);

                    response.EnsureSuccessStatusCode();

                    return await response?.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private HttpClient GetHttpClient()
        {
            // Behind a proxy, the process's default credentials are sent to it up front.
            HttpClientHandler handler = Settings.EnableProxy()
                ? new HttpClientHandler { Proxy = Settings.GetProxy(), PreAuthenticate = true, UseDefaultCredentials = true }
                : new HttpClientHandler();
           
            return new HttpClient(handler);
        }

        async Task RefreshToken()
        {
            // Fetches a token when none is held or the last fetch was more than 8 minutes ago. For
            // example, with TokenDate at 10:00 a call at 10:07 reuses the token and one at 10:09
            // fetches a new one.
            if (Token == null || TokenDate.AddMinutes(8) < DateTime.Now)
            {
                Token = await GetTokenForTranslator();
                // Uses local time, the same clock the age check above compares against.
                TokenDate = DateTime.Now;
            }
        }
    }
}
