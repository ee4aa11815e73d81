/*
 * Adds view state to a data parameter: error, read-only, update-only and enabled flags, a
 * modification check, reset, renaming, and sending or copying updates.
 */
namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IViewDataParameter : IDataParameter
    {
        bool IsInError { get; set; }

        bool ReadOnly { get; set; }

        bool UpdateOnly { get; set; }

        bool IsEnabled { get; }

        bool IsModified();

        void Reset();

        void SetName(string value);

        void SendUpdate(string update);

        void SetUpdate(ViewDataParameter source);
    }
}
