/*
 * When the web application starts, registers a route named MemberService that hosts the
 * MemberService class through WebServiceHostFactory, exposing its operations as web endpoints
 * under that path.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using System.Web.Routing;

namespace MemberService
{
    public class Global : System.Web.HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {//웹 애플리케이션이 최초로 구동될 때 실행됨
            RegisterRoutes();
        }

        void RegisterRoutes()
        {
            RouteTable.Routes.Add(
                new ServiceRoute("MemberService"
                                , new WebServiceHostFactory()
                                , typeof(MemberService)));
        }
    }
}
