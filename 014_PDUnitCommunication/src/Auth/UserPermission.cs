using System;
using TORROZO.Conversion;
namespace PDUnit.Communication.Auth {
	public class UserPermission {
		public string UserID { get; set; }
		public string Source { get; set; }
		public PermissionType Type { get; set; } = PermissionType.RW;
	}
	public enum PermissionType:byte {
		Forbidden,    //have no any permissions; open nothing; create nothing; modify nothing 
		R,			  //open as read only;
		RW,           //open as read/write
		Root,
	}
}
