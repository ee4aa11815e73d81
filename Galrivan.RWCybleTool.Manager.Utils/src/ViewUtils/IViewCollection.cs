/*
 * Declares what an implementing view collection must provide: three per-property boolean queries,
 * one parameterless query, a settable error flag and four parameterless actions.
 */
using Galrivan.Mcn.Utils.Wpf;

namespace Galrivan.RWCybleTool.Manager.Utils.ViewUtils
{
    internal interface IViewCollection
    {
        bool IsRequestUpdate(string property);
        bool IsUpdate(string property);
        bool IsSet(string property);
        bool IsUpdating();

        bool ErrorUpdate { get; set; }
        void Updating();
        void Updated();
        void RequestUpdate();
        void Sort();
    }
}
