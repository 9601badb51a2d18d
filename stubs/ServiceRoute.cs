// Stand-in for System.ServiceModel.Activation.ServiceRoute, which Mono's System.ServiceModel.Activation lacks.
// It opens the service host that the given factory makes for the service on a free loopback port,
// and forwards each request under /<prefix>/ there, copying the host's answer back to the caller.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Web;
using System.Web.Routing;

namespace System.ServiceModel.Activation
{
    public class ServiceRoute : Route, IRouteHandler, IHttpHandler
    {
        readonly int port;

        public ServiceRoute(string routePrefix, ServiceHostFactoryBase serviceHostFactory, Type serviceType)
            : base(routePrefix + "/{*path}", null)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // Mono leaves CreateServiceHost(string, Uri[]) unimplemented; the protected (Type, Uri[]) form works.
            MethodInfo create = serviceHostFactory.GetType().GetMethod("CreateServiceHost",
                BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Type), typeof(Uri[]) }, null);
            Uri address = new Uri("http://127.0.0.1:" + port + "/" + routePrefix);
            ServiceHostBase host = (ServiceHostBase)create.Invoke(serviceHostFactory, new object[] { serviceType, new Uri[] { address } });
            // The host opens here, as the route is built, and serves on its own loopback port. The
            // public ServiceRoute instead lets ASP.NET activate the service in-process when a
            // request arrives.
            host.Open();
            RouteHandler = this;
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + context.Request.RawUrl);
            request.Proxy = null;
            request.Method = context.Request.HttpMethod;
            if (context.Request.ContentLength > 0)
            {
                request.ContentType = context.Request.ContentType;
                using (Stream body = request.GetRequestStream())
                    context.Request.InputStream.CopyTo(body);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            {
                context.Response.StatusCode = (int)response.StatusCode;
                context.Response.ContentType = response.ContentType;
                using (Stream answer = response.GetResponseStream())
                    answer.CopyTo(context.Response.OutputStream);
            }
        }
    }
}
