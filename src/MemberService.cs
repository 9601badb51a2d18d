/*
 * Exposes member operations over HTTP: GET GetAll, POST Add, and GET, PUT or DELETE on {id}. Each
 * call builds a new BizMember, which loads the data file, and passes the request to it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;

using System.ServiceModel.Web;

namespace MemberService
{
    /// <summary>
    /// PerCall gives each request a new service object, so nothing is kept between requests except
    /// what is in the file.
    /// </summary>
    [ServiceContract]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class MemberService
    {
        [OperationContract]
        [WebGet(UriTemplate = "GetAll")]
        public MemberList GetCollection()
        {
            BizMember biz = new BizMember();
            return biz.GetAll();
        }

        [OperationContract]
        [WebInvoke(UriTemplate = "Add", Method = "POST")]
        public void Create(Member instance)
        {
            BizMember biz = new BizMember();
            biz.Add(instance);
        }

        [OperationContract]
        [WebGet(UriTemplate = "{id}", ResponseFormat = WebMessageFormat.Json)]
        public Member Get(string id)
        {
            BizMember biz = new BizMember();
            return biz.Get(id);
        }

        /// <summary>
        /// The id in the URL picks the row to change, and fields left empty in the body keep their
        /// stored values.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "{id}", Method = "PUT")]
        public void Update(string id, Member instance)
        {
            BizMember biz = new BizMember();
            biz.Update(id, instance);
        }

        [OperationContract]
        [WebInvoke(UriTemplate = "{id}", Method = "DELETE")]
        public void Delete(string id)
        {
            BizMember biz = new BizMember();
            biz.Delete(id);
        }
    }
}
