/*
 * Builds one CSV line per known meter and writes all the lines with their header. Export works
 * through the meters in turn: it reports each meter's id, runs a frame exchange with it, then
 * copies the meter's values into a ProductDataLine. Init takes the id, manufacturer, timestamp,
 * volume index and alarms. It does not read its dataBlock argument, so Export passes null. GetKey
 * keys a line by the meter id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FileHelpers;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Export.CsvProductData;
using Galrivan.RWCybleTool.Utils.Export.CsvProductData.Converters;
using Galrivan.RWCybleTool.Utils.Export.CsvProductData.Helpers;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.MBusWiredManager.Export.CsvProductData.Helpers
{
    /// <summary>
    /// A line of the product data export: one meter, its index and the date it was read.
    /// </summary>
    [DelimitedRecord(",")]
    public class ProductDataLine : IProductExportCsv
    {
        public string Id;
        public string Manufacturer;
        public string Date;
        public string VolumeIndex;
        public string Alarms;

        public string GetHeader()
        {
            return "Id,Manufacturer,Date,VolumeIndex,Alarms";
        }

        public void Init(IDataBlocExportCsv dataBlock, ICyble miu)
        {
            Id = miu.Id;
            Manufacturer = miu.Manufacturer;
            // When the meter holds no timestamp, the line gets the current time instead.
            Date = CsvDateTime.ToString(miu.GetDataValue((int)MBusDataId.TimeStamp) ?? DateTime.Now);
            VolumeIndex = CsvValue.ToString(miu, (int)MBusDataId.VolumeIndex);
            Alarms = string.Join(" ", miu.Alarms);
        }

        public string GetKey()
        {
            return Id;
        }
    }

    /// <summary>
    /// Reads the data of every known meter and adds them to the day's export file.
    /// </summary>
    public static class ReadAndExportDataHelper
    {
        public static void Export(Action<string> readRunning)
        {
            var lines = new List<ProductDataLine>();
            foreach (var miu in CybleManager.GetMiusList)
            {
                // The callback gets each meter's id before that meter's exchange starts.
                readRunning(miu.Id);
                UtilsFactory.GetFrameManager().Operation(miu.Id, FrameManager.Cmd.Exchange);
                var line = new ProductDataLine();
                // Init runs after the exchange, so it reads the meter's values as they stand once
                // Operation returns.
                line.Init(null, miu);
                lines.Add(line);
            }
            // The header is taken from a new, empty line, because GetHeader does not depend on any
            // field.
            CsvFileHelpers<ProductDataLine>.Write(lines, new ProductDataLine().GetHeader());
        }
    }
}
