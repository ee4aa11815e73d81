/*
 * Internal contracts: IComboControl exposes an item list, IControlPerso a resettable string Value
 * plus IsUnitDependent, and IControlPersoParam adds a bool Update whose unit argument defaults to
 * 1.
 */
using System.Windows;
using System.Windows.Controls;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    internal interface IComboControl
    {
        ItemCollection Items { get; }
    }

    internal interface IControlPerso
    {
        void Reset();
        string Value { get; set; }
        bool IsUnitDependent { get; }
    }

    internal interface IControlPersoParam : IControlPerso
    {
        bool Update(double unit = 1);
    }
}
