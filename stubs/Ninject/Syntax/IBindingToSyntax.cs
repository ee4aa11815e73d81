// Stand-in for Ninject (not served by any package registry here): the fluent binding syntax
// Bind<T>().To<U>().InSingletonScope().
namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        IBindingInSyntax<T> To<TImplementation>() where TImplementation : T;
    }

    public interface IBindingInSyntax<T>
    {
        /// <summary>
        /// One instance for the kernel's whole life.
        /// </summary>
        void InSingletonScope();
    }
}
