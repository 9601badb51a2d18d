/*
 * Named collection contract, so a serialized list appears as a MemberList element holding Member
 * items.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MemberService
{
    [CollectionDataContract(Name = "MemberList", ItemName = "Member")] 
    public class MemberList : List<Member>
    {
        public MemberList() : base() { }
        public MemberList(IEnumerable<Member> collection) : base(collection) { }
    }
}
