/*
 * Holds a list of UserInfo records, starting empty rather than null.
 */
using PDUnit.Communication.Data;
using System.Collections.Generic;

namespace PDUnit.Communication.Auth
{
    public class UserInfoCollection
    {
        public List<UserInfo> Users { get; set; } = new List<UserInfo>();
    }
}
