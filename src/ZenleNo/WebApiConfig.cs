/*
 * Configures Web API at startup. The Web API JSON formatter and the global JsonConvert defaults
 * both get camelCase property names, omitted nulls and indented output. Routes come from
 * attributes first, then the conventional "api/{controller}/{id}" pattern with an optional id,
 * which maps MessagesController to api/Messages.
 */
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZenleNo
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Formatters.JsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.Indented;

            // DefaultSettings applies to every JsonConvert call in the process that passes no
            // settings of its own, not only to Web API responses.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver(), Formatting = Newtonsoft.Json.Formatting.Indented, NullValueHandling = NullValueHandling.Ignore };
            // Web API configuration and services
            config.MapHttpAttributeRoutes();
            // Registered after attribute routes, so an attribute route matching the same URL takes
            // precedence.
            config.Routes.MapHttpRoute(
            name: "DefaultApi",
            routeTemplate: "api/{controller}/{id}",
            defaults: new { id = RouteParameter.Optional });
        }
    }
}
