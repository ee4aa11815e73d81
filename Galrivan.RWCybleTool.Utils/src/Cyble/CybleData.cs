/*
 * Holds one numbered data item: an id, an untyped value and an optional name, built directly or
 * copied from another IData. After construction only the value can change, through Update, and
 * only from a source with the same id.
 */
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Cyble
{
    public class CybleData : IData
    {
        public CybleData(IData src) : this(src.Id, src.Value, src.Name) { }

        public CybleData(int id, object value, string name = null)
        {
            Id = id;
            Value = value;
            Name = name;
        }

        public int Id { get; private set; }

        public object Value { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Copies only Value; Name keeps its value from construction. A source with a different Id
        /// throws UtilException with DataError and leaves this item unchanged.
        /// </summary>
        public void Update(IData src)
        {
            if (Id != src.Id)
            {
                throw new UtilException("CybleData wrong Id", UtilException.ErrorCode.DataError);
            }
            Value = src.Value;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} = {2}", Id, Name, Utils.ToString(Value));
        }
    }
}
