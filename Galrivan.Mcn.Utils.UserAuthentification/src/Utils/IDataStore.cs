using System.Linq;

namespace Galrivan.Mcn.Utils.UserAuthentification.Utils
{
    /// <summary>
    /// Load is expected to return the value last passed to Save.
    /// </summary>
    public interface IDataStore<T>
    {
        /// <summary>
        /// Save data into persistent storage
        /// </summary>
        void Save(T data);
        /// <summary>
        /// Load data from persistent storage
        /// </summary>
        T Load();
    }
}
