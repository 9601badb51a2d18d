/*
 * Keeps members in memory, backed by a text file in the user's personal folder with one
 * semicolon-separated member per line. The constructor seeds the file with five sample rows if it
 * is missing, then loads it. Add, Update and Delete each reload the file, change the list and
 * rewrite the whole file inside one static lock, so writes from separate instances in the same
 * process are serialized. Get and GetAll read the list as it was last loaded or changed by this
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MemberService
{
    public class BizMember
    {
        const string fileName = "member.dat";
        string filePath;
        List<Member> memberList = null;
        /// <summary>
        /// Static, so all instances share it and take turns on the file even though each one has
        /// its own list.
        /// </summary>
        static readonly object fileLock = new object();

        public BizMember()
        {//'나의 문서 경로'(내 문서) 가져오기
            filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

            lock (fileLock)
            {
                // Each sample line ends with ';', the same shape collectionToFile writes, so it
                // loads the same way as saved data.
                if (File.Exists(filePath) == false)
                {
                    StreamWriter writer = File.CreateText(filePath);
                    writer.WriteLine("user01;홍길동;프로그래머;010-0000-0001;서울 샘플구 샘플동 1-1;");
                    writer.WriteLine("user02;김예시;컨설턴트;010-0000-0002;울산 샘플구 샘플동 2-2;");
                    writer.WriteLine("user03;이예시;전산쟁이;010-0000-0003;경기 샘플시 샘플동 3-3;");
                    writer.WriteLine("user04;박예시;디자이너;010-0000-0004;부산 샘플구 샘플동 4-4;");
                    writer.WriteLine("user05;정예시;월급쟁이;010-0000-0005;광주 샘플구 샘플동 5-5;");
                    writer.Close();
                }

                memberList = new List<Member>();
                fileToCollection();
            }
        }

        public Member Get(string id)
        {
            // Returns null when no id matches, and searches the loaded list without rereading the
            // file.
            return memberList.Find(x => x.Id == id);
        }

        public MemberList GetAll()
        {
            // Returns a new list, so adding or removing items does not change memberList, but the
            // Member objects in it are shared.
            return new MemberList(memberList);
        }

        public void Add(Member member)
        {
            validateFields(member);
            lock (fileLock)
            {
                // Reloads first, so the duplicate check and the rewrite include changes that other
                // instances saved since this one was built.
                fileToCollection();
                if (memberList.Exists(x => x.Id == member.Id))
                    throw new ArgumentException("A member with this id already exists.", "member");
                memberList.Add(member);
                collectionToFile();
            }
        }

        public void Update(string id, Member member)
        {
            validateFields(member);
            lock (fileLock)
            {
                fileToCollection();
                int index = memberList.FindIndex(x => x.Id == id);
                // An unknown id is ignored without an error.
                if (index < 0) return;

                // A null or empty field leaves the stored value unchanged, so callers can send
                // only the fields to change. The id argument picks the row, and member.Id is not
                // applied.
                if (!string.IsNullOrEmpty(member.Name)) memberList[index].Name = member.Name;
                if (!string.IsNullOrEmpty(member.Job)) memberList[index].Job = member.Job;
                if (!string.IsNullOrEmpty(member.Phone)) memberList[index].Phone = member.Phone;
                if (!string.IsNullOrEmpty(member.Address)) memberList[index].Address = member.Address;
                collectionToFile();
            }
        }

        public void Delete(string id)
        {
            lock (fileLock)
            {
                fileToCollection();
                int index = memberList.FindIndex(x => x.Id == id);
                if (index < 0) return;
                memberList.RemoveAt(index);
                collectionToFile();
            }
        }

        /// <summary>
        /// Rejects ';', CR and LF in any field because they would break the semicolon-split,
        /// one-line-per-member format. Null fields pass and are written as empty text.
        /// </summary>
        static void validateFields(Member member)
        {
            if (member == null) throw new ArgumentNullException("member");
            char[] separators = new char[] { ';', '\r', '\n' };
            foreach (string field in new string[] { member.Id, member.Name, member.Job, member.Phone, member.Address })
            {
                if (field != null && field.IndexOfAny(separators) >= 0)
                    throw new ArgumentException("Member fields must not contain ';' or line breaks.", "member");
            }
        }

        void fileToCollection()
        {
            memberList.Clear();
            StreamReader reader = File.OpenText(filePath);
            string[] token = null;

            while (reader.Peek() >= 0)
            {
                // A line such as "a;b;c;d;e;" splits into six tokens with an empty last one, and
                // only the first five are used.
                token = reader.ReadLine().Split(new char[] { ';' });
                memberList.Add(new Member() { Id = token[0], Name = token[1], Job = token[2], Phone = token[3], Address = token[4] });
            }
            reader.Close();
        }

        void collectionToFile()
        {
            // Passing false truncates the file, so the whole list is written out again on every
            // change.
            StreamWriter writer = new StreamWriter(filePath, false);
            foreach (Member member in memberList)
            {
                writer.WriteLine("{0};{1};{2};{3};{4};", member.Id, member.Name, member.Job, member.Phone, member.Address);
            }
            writer.Close();
        }
    }
}
