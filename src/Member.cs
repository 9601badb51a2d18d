/*
 * Data contract for one member record, serialized by the web endpoints and stored by BizMember as
 * one line of the data file.
 */
using System.Runtime.Serialization;

namespace MemberService
{
    [DataContract]
    public class Member
    {
        string id;
        string name;
        string job;
        string phone;
        string address;

        /// <summary>
        /// The Order values fix the element sequence in serialized output as Id, Name, Job,
        /// PhoneNumber, Address.
        /// </summary>
        [DataMember(Order = 0)]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember(Order = 1)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember(Order = 2)]
        public string Job
        {
            get { return job; }
            set { job = value; }
        }

        /// <summary>
        /// Serialized under the name PhoneNumber instead of Phone, so clients must use that name.
        /// </summary>
        [DataMember(Name = "PhoneNumber", Order = 3)]
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        [DataMember(Order = 4)]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
    }
}
