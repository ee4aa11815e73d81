using System.IO;
using System.Xml.Serialization;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Result
{
    /// <inheritdoc cref="ILogRecalibrationResult"/>
    internal class LogRecalibrationResultToFile : ILogRecalibrationResult
    {
        private readonly string resultFolder;

        private readonly XmlSerializer xmlSerializer = new XmlSerializer(typeof(RecalibrationResult));

        /// <inheritdoc/>
        public LogRecalibrationResultToFile(string resultFolder)
        {
            this.resultFolder = resultFolder;
        }

        /// <inheritdoc/>
        public void Write(RecalibrationResult result)
        {
            // StreamWriter creates the file or overwrites an existing one. The result folder must
            // already exist, otherwise the write throws.
            using (StreamWriter writer = new StreamWriter(GetFilePath(result)))
            {
                xmlSerializer.Serialize(writer, result);
                writer.Close();
            }
        }

        /// <summary>
        /// Generate the file path from the result.
        /// </summary>
        /// <param name="result">The result to log.</param>
        /// <returns>The file path.</returns>
        private string GetFilePath(RecalibrationResult result)
        {
            // Note: The meter id cannot be by any bad character in file path, so we don't have to encode it.
            string filename = string.Format("Recalibration_{0}_{1:yyyy-MM-dd_HH.mm.ss}.xml", result.MeterId, result.RecalibrationDate);

            return Path.Combine(resultFolder, filename);
        }
    }
}
