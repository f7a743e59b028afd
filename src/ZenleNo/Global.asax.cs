/*
 * At startup, applies WebApiConfig.Register so routes and JSON settings exist before the first
 * request.
 */
using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;

namespace ZenleNo
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
