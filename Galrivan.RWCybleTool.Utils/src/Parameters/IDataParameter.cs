namespace Galrivan.RWCybleTool.Utils.Parameters
{
    /// <summary>
    /// A parameter can show its last read value, through Value and Current, next to a pending
    /// Update. ToUpdate flags whether the Update is to be sent.
    /// </summary>
    public interface IDataParameter
    {
        int Id { get; }

        string Name { get; }

        string Value { get; }

        byte[] RawValue { get; }
        
        /// <summary>
        /// The value in String can be smaller than expected.
        /// if add (or not) padding is one of the behaviour.
        /// paraters can redefine (transparently to the user) 
        /// how its value is formatted when its '0'.
        /// </summary>
        int? Length { get; set; }

        /// <summary>
        /// Set to mark this parameter for inclusion in an update.
        /// </summary>
        bool ToUpdate { get; set; }

        string Update { get; set; }

        string Current { get; }

        string ShortName { get; }

        string ToXml();

        string UpdateToXml();
    }
}
