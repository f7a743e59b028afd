/*
 * Creates a ServiceNow incident by POSTing JSON to the instance's incident table with basic
 * authentication, through the configured proxy when it is enabled. It then reads the new record's
 * number from the response's result object. The whole exchange is synchronous.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Common.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OrderDomain.Services.DomainLayer
{
    public class SnowIncidentService
    {
        /// <summary>
        /// Raises an incident through the ServiceNow Table API and returns its number. Impact and
        /// urgency are ServiceNow's codes: 1 High, 2 Medium, 3 Low.
        /// </summary>
        public string CreateIncident(string userId, string summary, string description, int impact, int urgency)
        {
            // The path is appended directly, so SnowInstanceUri must end with a slash.
            var request = (HttpWebRequest)WebRequest.Create(Settings.GetSnowUri() + "api/now/table/incident");
            if (Settings.EnableProxy())
                request.Proxy = Settings.GetProxy();
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.GetSnowUser() + ":" + Settings.GetSnowPassword()));

            // The anonymous type's member names become the JSON keys, which are the incident
            // table's column names.
            var body = JsonConvert.SerializeObject(new { caller_id = userId, short_description = summary, description, impact, urgency });
            using (var writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(body);
            }
            // GetResponse throws WebException for an error status such as 400 or 401, so no number
            // is returned then.
            using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                // If the body has no result object, indexing its missing value throws
                // NullReferenceException.
                return (string)JObject.Parse(reader.ReadToEnd())["result"]["number"];
            }
        }
    }
}
