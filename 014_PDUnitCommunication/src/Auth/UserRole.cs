/*
 * Names a role and tags it with a type, "user" or "admin", defaulting to "user". Both serialize as
 * XML attributes, and the role checks treat only "admin" specially.
 */
using System;
using System.Xml.Serialization;

namespace PDUnit.Communication.Auth
{
    public class UserRole
    {
       
        public const string TYPE_USER = "user";

        public const string TYPE_ADMIN = "admin"; 

        [XmlAttribute("role")]
        public string Role { get; set; }
        public override string ToString()
        {
            return Role + " (" + Type + ")";
        }
        [XmlAttribute("type")]
        public string Type { get; set; } = UserRole.TYPE_USER;        
    }
}
