using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData
{
    public interface IDataBlocExportCsv
    {
        /// <summary>
        /// Get the CSV header
        /// </summary>
        /// <returns>csv header</returns>
        string GetHeader();

        /// <summary>
        /// Receives another block and a module, so a block can be set up from an existing one.
        /// </summary>
        void Init(IDataBlocExportCsv dataBlock, Cyble.ICyble miu);
    }
}
