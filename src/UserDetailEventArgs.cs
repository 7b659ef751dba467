/*
 * Event data carrying one SkypeUser, which is set only at construction.
 */
using System;

namespace Melsarex
{
    public class UserDetailEventArgs : EventArgs
    {
        public SkypeUser SkypeUser { get; private set; }

        public UserDetailEventArgs(SkypeUser user)
        {
            this.SkypeUser = user;
        }
    }
}
