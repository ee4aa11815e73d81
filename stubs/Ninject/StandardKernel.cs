// Stand-in for Ninject (not served by any package registry here): a kernel that builds objects by
// constructor injection. A bound service gives its implementation, kept when in singleton scope;
// an unbound concrete class is built by itself, each time anew; IKernel gives the kernel itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding<T>();
            // A second Bind of the same type replaces the first binding in this stub, whereas
            // Ninject keeps both and fails to resolve the type as ambiguous.
            bindings[typeof(T)] = binding;
            return binding;
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        private object Get(Type type)
        {
            if (type == typeof(IKernel))
            {
                return this;
            }

            Binding binding;
            if (!bindings.TryGetValue(type, out binding))
            {
                return Create(type);
            }

            if (!binding.IsSingleton)
            {
                return Create(binding.Implementation);
            }

            return binding.Instance ?? (binding.Instance = Create(binding.Implementation));
        }

        private object Create(Type type)
        {
            if (type.IsAbstract)
            {
                // Throws InvalidOperationException in this stub, where Ninject throws its
                // ActivationException.
                throw new InvalidOperationException("No binding for " + type.FullName);
            }

            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }

        private class Binding
        {
            public Type Implementation { get; set; }

            public bool IsSingleton { get; set; }

            public object Instance { get; set; }
        }

        private class Binding<T> : Binding, IBindingToSyntax<T>, IBindingInSyntax<T>
        {
            public IBindingInSyntax<T> To<TImplementation>() where TImplementation : T
            {
                Implementation = typeof(TImplementation);
                return this;
            }

            public void InSingletonScope()
            {
                IsSingleton = true;
            }
        }
    }
}
