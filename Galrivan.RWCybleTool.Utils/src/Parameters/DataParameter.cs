/*
 * Holds one named device parameter: its current value, optional raw bytes and an optional pending
 * update. ToUpdate decides whether Update or Value is the effective value, and Current,
 * UpdateToXml and ToString all read that choice. UpdateValueAndReset copies a fresh value from
 * another parameter with the same Id and clears the pending edit.
 */
using Galrivan.RWCybleTool.Utils.Frames;


namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public class DataParameter : IDataParameter
    {
        #region Property

        public string Name { get; protected set; }
        public string ShortName { get; private set; }
        public string Value { get; protected set; }
        public byte[] RawValue { get; private set; }
        public string Update { get; set; }
        public bool ToUpdate { get; set; }
        public int Id { get; private set; }
        public virtual int? Length { get; set; }

        /// <summary>
        /// Current Value
        /// </summary>
        public string Current
        {
            get
            {
                // Example: Value "3" and Update "5" give "5" while ToUpdate is true, and "3" once
                // it is cleared.
                return ToUpdate ? Update : Value;
            }
        }

        #endregion

        #region Constructor

        private DataParameter()
        {
        }

        public static DataParameter Create(ParamReference id, string name, string shortName, string value,
            int? length)
        {
            return Create((int)id, name, shortName, value, null, length);
        }

        public static DataParameter Create(int id, string name, string shortName, string value,
            int? length)
        {
            return Create(id, name, shortName, value, null, length);
        }

        /// <summary>
        /// The other two overloads forward here with no raw bytes. The raw array is stored by
        /// reference.
        /// </summary>
        public static DataParameter Create(int id, string name, string shortName, string value, byte[] rawValue,
         int? length)
        {
            var p = new DataParameter
            {
                Id = id,
                ShortName = shortName,
                Name = name,
                Value = value,
                RawValue = rawValue,
                Length = length,
            };

            return p;
        }
        /// <summary>
        /// Copies identity, value, the raw bytes reference and length, but not Update or ToUpdate,
        /// so the copy starts with no pending edit.
        /// </summary>
        public DataParameter(IDataParameter param)
        {
            Id = param.Id;
            ShortName = param.ShortName;
            Name = param.Name;
            Value = param.Value;
            RawValue = param.RawValue;
            Length = param.Length;
        }

        #endregion
        #region Public Member
        public virtual void SetValue(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Set Value(s)
        /// </summary>
        /// <param name="value">formatted new value</param>
        /// <param name="rawValue">raw new value</param>
        public virtual void SetValue(string value, byte[] rawValue)
        {
            Value = value;
            RawValue = rawValue;
        }

        public string UpdateToXml()
        {
            // No fragment is produced while nothing is pending or the pending text is empty.
            // Example: ShortName "X", Update "5" and Value "3" give <X value="5" oldvalue="3" />
            // followed by a space.
            if (!ToUpdate || string.IsNullOrEmpty(Update))
            {
                return string.Empty;
            }
            return string.Format("<{0} value=\"{1}\" oldvalue=\"{2}\" /> ",
                                                                 ShortName,
                                                                 Update, Value);
        }

        public string ToXml()
        {
            return string.Empty;
        }

        public static void UpdateValueAndReset(IDataParameter src, IDataParameter dest)
        {
            var d = dest as DataParameter;
            // Does nothing unless src is non-null and dest is a DataParameter with the same Id.
            if (src == null || d == null || src.Id != d.Id)
            {
                return;
            }
            // SetValue is virtual, so a subclass override runs here. The pending edit is dropped
            // afterwards so that Current shows the copied value.
            d.SetValue(src.Value);
            d.ToUpdate = false;
            d.Update = string.Empty;
            d.Length = src.Length;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0} [{1}]", ShortName,Current);
        }
    }
}
