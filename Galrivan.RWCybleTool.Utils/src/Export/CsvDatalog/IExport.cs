/*
 * Takes one ICyble and a path string for its index datalog export.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using System;

namespace Galrivan.RWCybleTool.Utils.Export.CsvDatalog
{
    public interface IExport
    {
        void IndexDatalog(ICyble miu, String path);
    }
}
