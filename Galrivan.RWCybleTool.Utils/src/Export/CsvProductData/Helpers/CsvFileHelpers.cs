/*
 * Writes and reads a daily CSV file of exported product records through a FileHelpers delimited
 * engine. If today's file is missing, Write creates it with the header. Otherwise it reads the
 * existing rows, replaces the ones whose key matches an incoming record, appends the rest and
 * rewrites the whole file. Read loads today's file only. Both build the path from the configured
 * storage folder and the current date, so calls made on different days work on different files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FileHelpers;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData.Helpers
{
    public class CsvFileHelpers<T> where T : class,IProductExportCsv
    {
        #region Method(s)

        #region Write
        public static string GetFileName()
        {
            DateTime now = System.DateTime.Now;
            // The year is padded to four digits and the month and day to two, which gives a name
            // of the form ExportProductData-yyyyMMdd.csv under the storage path.
            return Configuration.StoragePath + string.Format(@"\{0}-{1:D4}{2:D2}{3:D2}.csv", CsvConstants.FileName, now.Year, now.Month, now.Day);
        }

        public static string Write(IEnumerable<T> mius,string header)
        {
            FileHelpers.DelimitedFileEngine<T> engine = new DelimitedFileEngine<T>(Encoding.UTF8);
            engine.Options.Delimiter = CsvConstants.Separator;
            engine.Options.IgnoreEmptyLines = true;
            engine.HeaderText = header;
            string fileName = GetFileName();
            if (!File.Exists(fileName))
            {
                engine.WriteFile(fileName, mius);
                return fileName;
            }
            // The existing file starts with the header line, so that line is skipped and not
            // parsed as a record.
            engine.Options.IgnoreFirstLines = 1;
            List<T> tmp = engine.ReadFile(fileName).ToList();
            // Incoming records are merged one at a time against the growing list. If two incoming
            // records share a key, the first is appended and the second then replaces it.
            foreach (T miu in mius)
            {
                if (!IsToUpdate(miu, tmp))
                {
                    tmp.Add(miu);
                }
                else
                {
                    Update(miu, tmp);
                }
            }
            // Put back to its initial value before the merged list is written out with the header.
            engine.Options.IgnoreFirstLines = 0;
            engine.WriteFile(fileName, tmp);
            return fileName;
        }

        private static bool IsToUpdate(T miu, IList<T> list)
        {
            return list.Any(elem => miu.GetKey() == elem.GetKey());
        }
        /// <summary>
        /// Replaces every row with the same key, not only the first one.
        /// </summary>
        private static void Update(T miu, IList<T> list)
        {
            for (int ind = 0; ind < list.Count; ind++)
            {
                if (miu.GetKey() == list[ind].GetKey())
                {
                    list[ind] = miu;
                }
            }
        }
        #endregion Write

        #region Read

        /// <summary>
        /// Reads only today's file and skips the header line.
        /// </summary>
        public static IEnumerable<T> Read()
        {
            DelimitedFileEngine<T> engine = new DelimitedFileEngine<T>(Encoding.UTF8);
            engine.Options.Delimiter = CsvConstants.Separator;
            engine.Options.IgnoreEmptyLines = true;
            engine.Options.IgnoreFirstLines = 1;
            return engine.ReadFile(GetFileName());
        }

        #endregion Read

        #endregion Method(s)
    }
}
