/*
 * Keeps the DateTimeH control's behaviour and changes only how the chosen date is turned into
 * bytes, using the type-I conversion helper.
 */
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Helpers;
using System;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Commun
{
    public class DateTimeIControlViewModel : DateTimeHControlViewModel
    {
        #region Methodes
        protected override byte[] DateConverter(DateTime date)
        {
           return DateConverterHelper.ConvertBackTypeI(date);
        }

        #endregion
    }
}
