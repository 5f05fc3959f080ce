using System.Collections.Generic;
using System.IO;
using System.Linq;
using netExtensionLib.Xml;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using Xunit;

namespace EmbeddedRobotics.Tests.PDUnitCommunication
{
    public class PermissionTests
    {
        private static UserInfo User(string id, string role, string type) =>
            new UserInfo(id, SecurePasswordHasher.Hash("pw")) { Roles = { new UserRole { Role = role, Type = type } } };

        [Fact]
        public void AdminsReachTheirGroupsFoldersAndUsersOnlyTheirOwn()
        {
            var root = CloudHost.TempDir();
            var usersFile = Path.Combine(root, "users.xml");
            new List<UserInfo> { User("boss", "plant", UserRole.TYPE_ADMIN), User("ann", "plant", UserRole.TYPE_USER), User("bob", "other", UserRole.TYPE_USER) }
                .FileSerializeAs(usersFile);
            var controller = new UserPermissionController(usersFile);
            controller.Initialize(Path.Combine(root, "users"));
            var pm = controller.PermissionManager;
            UserInfo Get(string id) => controller.Users.Single(u => u.UserID == id);
            var (boss, ann, bob) = (Get("boss"), Get("ann"), Get("bob"));

            Assert.True(pm.CanRead(boss, Path.Combine(ann.Path, "2024")));
            Assert.False(pm.CanRead(boss, bob.Path));
            Assert.False(pm.CanRead(ann, boss.Path));
            Assert.False(pm.CanRemove(boss, ann.Path));
            Assert.True(pm.CanRemove(boss, Path.Combine(ann.Path, "old")));
            // The common root holds bob's folder too: readable for listing, never removable.
            Assert.True(pm.CanRead(boss, pm.GetRoot(boss)));
            Assert.False(pm.CanRemove(boss, pm.GetRoot(boss)));
            Assert.Equal(Path.Combine(root, "users"), pm.GetRoot(boss));
            Assert.Equal(ann.Path, pm.GetRoot(ann));
            Assert.Equal(new[] { "boss", "ann" }, controller.GetControlGroup(boss).Select(u => u.UserID));

            Assert.Equal(AuthError.None, controller.Authorize(new AuthInfo { User = new UserInfo("ann", "pw") }));
            Assert.Equal(AuthError.WrongPassword, controller.Authorize(new AuthInfo { User = new UserInfo("ann", "px") }));
            Assert.Equal(AuthError.UserNotExists, controller.Authorize(new AuthInfo { User = new UserInfo("eve", "pw") }));

            var settings = new UserInfoCollection { Users = { ann, new UserInfo("eve", "pw") } };
            var ex = Assert.Throws<AuthException>(() => controller.SetUserSettings(ann, settings, root));
            Assert.Equal(AuthError.Forbidden, ex.Error);
        }
    }
}
