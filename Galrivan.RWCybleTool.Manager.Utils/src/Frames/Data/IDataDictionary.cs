namespace Galrivan.RWCybleTool.Manager.Utils.Frames.Data
{
    /// <summary>
    /// Maps a numeric data id to its display name.
    /// </summary>
    public interface IDataDictionary
    {
        /// <summary>
        /// Return the name of a data Id
        /// </summary>
        /// <param name="dataId">Data Id</param>
        string Name(int dataId);
    }
}
