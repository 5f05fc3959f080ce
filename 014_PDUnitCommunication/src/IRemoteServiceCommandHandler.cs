/*
 * A handler interface, and a matching delegate, that take a remote service command and return a
 * reply command.
 */
namespace PDUnit.Communication
{
    public interface IRemoteServiceCommandHandler
    {
        RemoteServiceManagerCommand HandleCommand(RemoteServiceManagerCommand command);
    }

    public delegate RemoteServiceManagerCommand RemoteServiceManagerCommandEventHancler(object sender, RemoteServiceManagerCommand e);
}
