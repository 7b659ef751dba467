// Stand-in for Skype4COM's users, user collections and calls: a contact read from the stand-in's
// profile file (Skype.cs), and a call that this machine can't place.
using System.Collections;
using System.Collections.Generic;

namespace SKYPE4COMLib
{
    public class User : IUser
    {
        internal User(string handle, string fullName, TOnlineStatus status)
        {
            Handle = handle;
            FullName = fullName;
            OnlineStatus = status;
        }

        public string Handle { get; set; }

        public string FullName { get; private set; }

        public TOnlineStatus OnlineStatus { get; internal set; }
    }

    public interface IUserCollection : IEnumerable
    {
        int Count { get; }
        User this[int index] { get; }
    }

    public class UserCollection : Collection<User>, IUserCollection
    {
        internal UserCollection(IEnumerable<User> items) : base(items)
        {
        }
    }

    /// <summary>
    /// The items at one moment; indexed from 1, as in Skype4COM.
    /// </summary>
    public class Collection<T> : IEnumerable
    {
        private readonly List<T> m_items;

        internal Collection(IEnumerable<T> items)
        {
            m_items = new List<T>(items);
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public T this[int index]
        {
            get { return m_items[index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    public class Call : ICall
    {
        internal Call(string partner)
        {
            PartnerHandle = partner;
        }

        public string PartnerHandle { get; private set; }
    }
}
