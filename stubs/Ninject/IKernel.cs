// Stand-in for Ninject (not served by any package registry here): the container interface, with
// only the calls PasswordManager makes.
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        /// <summary>
        /// Starts the binding of a service type to its implementation.
        /// </summary>
        IBindingToSyntax<T> Bind<T>();

        /// <summary>
        /// An instance of the type, its constructor's parameters resolved in turn.
        /// </summary>
        T Get<T>();
    }
}
