/*
 * These tests serve MemberService with WebServiceHost on a free loopback port and call it over
 * HTTP through WebClient with JSON bodies. They then check what was stored by reading member.dat
 * through fresh BizMember instances. xUnit builds a new instance for each test, so the constructor
 * and Dispose open and close a host around every test. Deleting member.dat before opening the host
 * means each test starts with no file; GetAll then expects exactly five sample members to be
 * present.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Web;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace MemberService.Tests
{
    // Each test serves MemberService over HTTP as WebServiceHostFactory does, and starts from no member.dat
    // in the Personal folder, which the test command points at a scratch HOME.
    public class MemberServiceTests : IDisposable
    {
        /// <summary>
        /// Being static, the port is chosen once for the class and reused by every test's host.
        /// </summary>
        static readonly string url = "http://127.0.0.1:" + FreePort() + "/MemberService/";
        readonly string dataFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "member.dat");
        readonly WebServiceHost host = new WebServiceHost(typeof(MemberService), new Uri(url));
        readonly WebClient client = new WebClient() { Encoding = Encoding.UTF8, Proxy = null };

        public MemberServiceTests()
        {
            // This refuses to run unless the Personal folder lies under the temp path, because the
            // next line deletes member.dat there.
            if (!dataFile.StartsWith(Path.GetTempPath()))
                throw new InvalidOperationException("Run the tests with HOME on a scratch folder under " + Path.GetTempPath());
            File.Delete(dataFile);
            host.Open();
            // Every upload in these tests sends a JSON body, so the content type is set once here.
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
        }

        public void Dispose()
        {
            host.Close();
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void GetAllListsTheFiveSampleMembersInXml()
        {
            XElement list = XElement.Parse(client.DownloadString(url + "GetAll"));

            // The first child of each member element is taken as its Id.
            Assert.Equal(new[] { "user01", "user02", "user03", "user04", "user05" }, list.Elements().Select(m => m.Elements().First().Value));
        }

        [Fact]
        public void AddStoresTheMember()
        {
            // This instance is created before the HTTP Add. Its later Add of user07 must not drop
            // user06, so Add has to build on the file as it is now rather than on a list loaded
            // earlier.
            BizMember loadedBefore = new BizMember();
            client.UploadString(url + "Add", "{\"Id\":\"user06\",\"Name\":\"Kim\",\"Job\":\"Dev\",\"PhoneNumber\":\"010-6\",\"Address\":\"Seoul\"}");
            loadedBefore.Add(new Member() { Id = "user07", Name = "Lee" });

            Member stored = new BizMember().Get("user06");
            // The JSON field PhoneNumber arrives as Member.Phone.
            Assert.Equal(new[] { "Kim", "Dev", "010-6", "Seoul" }, new[] { stored.Name, stored.Job, stored.Phone, stored.Address });
            Assert.Equal("Lee", new BizMember().Get("user07").Name);
        }

        [Fact]
        public void GetAnswersOneMemberInJson()
        {
            Assert.Equal("{\"Id\":\"user02\",\"Name\":\"김예시\",\"Job\":\"컨설턴트\",\"PhoneNumber\":\"010-0000-0002\",\"Address\":\"울산 샘플구 샘플동 2-2\"}",
                client.DownloadString(url + "user02"));
        }

        [Fact]
        public void UpdateReplacesOnlyTheFieldsThatAreNotEmpty()
        {
            // Job is sent empty and PhoneNumber is left out, so both must keep user03's sample
            // values, while Name and Address change.
            client.UploadString(url + "user03", "PUT", "{\"Name\":\"Park\",\"Job\":\"\",\"Address\":\"Daegu\"}");

            Member updated = new BizMember().Get("user03");
            Assert.Equal(new[] { "Park", "전산쟁이", "010-0000-0003", "Daegu" }, new[] { updated.Name, updated.Job, updated.Phone, updated.Address });
        }

        [Fact]
        public void DeleteRemovesTheMember()
        {
            client.UploadString(url + "user04", "DELETE", "");

            Assert.Null(new BizMember().Get("user04"));
            // The five sample members minus user04 leave 4.
            Assert.Equal(4, new BizMember().GetAll().Count);
        }

        [Fact]
        public void FieldsHoldingSeparatorsAreRefusedAndNothingIsWritten()
        {
            BizMember biz = new BizMember();
            // A byte snapshot taken before the calls lets the test prove that nothing was
            // rewritten.
            byte[] before = File.ReadAllBytes(dataFile);

            // A semicolon, a line feed and a CRLF pair must each make Add or Update throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => biz.Add(new Member() { Id = "user06", Name = "a;b" }));
            Assert.Throws<ArgumentException>(() => biz.Add(new Member() { Id = "user06", Address = "a\nb" }));
            Assert.Throws<ArgumentException>(() => biz.Update("user01", new Member() { Job = "a\r\nb" }));
            Assert.Equal(before, File.ReadAllBytes(dataFile));
        }

        [Fact]
        public void UnknownIdsChangeNothing()
        {
            BizMember biz = new BizMember();
            byte[] before = File.ReadAllBytes(dataFile);

            // An unknown id must neither throw nor change a byte of the file.
            biz.Update("nobody", new Member() { Name = "Kim" });
            biz.Delete("nobody");
            Assert.Equal(before, File.ReadAllBytes(dataFile));
        }
    }
}
