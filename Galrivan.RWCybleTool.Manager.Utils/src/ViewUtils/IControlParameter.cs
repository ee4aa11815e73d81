/*
 * Internal contract for controls that refresh a parameter and track input changes.
 */
using System;

namespace Galrivan.RWCybleTool.Manager.Utils.ViewUtils
{
    interface IControlParameter
    {
        void UpdateParameter();
        void OnResetInputChanged();
        void OnInputChanged(object sender, EventArgs e);
    }
}
