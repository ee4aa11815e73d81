// Stand-in for Ninject (not served by any package registry here): a module that adds bindings to
// a kernel. PasswordManager passes none.
namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }
}
