/*
 * Converts between device frames and parameter values using a table of frame elements keyed by id.
 * Parse walks a list of order ids starting at posInit. For each id it asks the matching element to
 * read the frame at a shared, advancing index, and collects the results in elementsData. Format
 * goes the other way: InitArray resets the data-object list and every array element, each
 * parameter with a pending update becomes a data object, and FormatFrame lays them out as a count
 * byte, then the ids, then the data. Each call overwrites what the previous call left in
 * elementsData or in the data-object list.
 */
using Galrivan.RWCybleTool.Utils.Frames;

using System;
using System.Collections.Generic;
using System.Linq;


namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public class ParameterParser
        : IParameterParser
    {
        /// <summary>
        /// Pairs an element id with the encoded bytes for it. Buffer is replaced when another
        /// update targets the same array id.
        /// </summary>
        private sealed class DataObject
            : IDataObject
        {
            public int Id { get; private set; }

            public byte[] Buffer { get; internal set; }

            internal DataObject(int id, byte[] data)
            {
                Id = id;
                Buffer = data;
            }
        }

        #region Variables

        internal readonly int posInit;

        internal List<IFrameElement> elements;
        /// <summary>
        /// Maps an id to its array element. An id present here also counts as a data object in
        /// IsDataObject.
        /// </summary>
        internal readonly Dictionary<int, IFrameElementIndexArray> dicElements;

        /// <summary>
        /// Created only by InitArray, so the data-object members need InitArray to have run first.
        /// </summary>
        private List<DataObject> listDataObject;

        #endregion

        #region Property

        protected IList<IDataObject> DataObjects
        {
            // Returns a read-only snapshot, so objects added later are not seen through it.
            get { return listDataObject.Select(arg => (IDataObject)arg).ToList().AsReadOnly(); }
        }

        
        #endregion

        #region Protected Member

        /// <summary>
        /// Element Data
        /// </summary>
        protected List<IFrameElementValue> elementsData = new List<IFrameElementValue>();

        #endregion

        #region Constructor
        /// <summary>
        /// Copies the list and the dictionary so the caller's collections can change without
        /// affecting the parser. The element objects themselves are shared.
        /// </summary>
        public ParameterParser(int posInit, List<IFrameElement> elements, Dictionary<int, IFrameElementIndexArray> dicElements)
        {
            this.posInit = posInit;
            this.elements = new List<IFrameElement>(elements);
            this.dicElements = new Dictionary<int, IFrameElementIndexArray>(dicElements);
        }
        #endregion

        #region Public member

        public byte[] Format(IEnumerable<IDataParameter> parameters)
        {        
            return FormatFrame(parameters);     
        }
        /// <summary>
        /// Parse frame
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="frame"></param>
        public List<IFrameElementValue> Parse(string cyble, byte[] orders, byte[] frame)
        {
            ParseFrame(cyble, orders, frame);
            // The same list instance is returned each time and is cleared by the next Parse, so
            // callers that keep results must copy them.
            return elementsData;  
        }

        #endregion

        #region Protected Member

        protected IFrameElement Element(int index)
        {
            return elements.Find(arg => arg.Id == index);
        }

        protected IFrameElement ElementDataObject(int index)
        {
            return ElementType(index, true);
        }

        protected IFrameElement ElementDataCyble(int index)
        {
            return ElementType(index, false);
        }

        /// <summary>
        /// Returns the first element with the id that is of the requested kind, so one id can map
        /// to both a frame element and a cyble-string element.
        /// </summary>
        private IFrameElement ElementType(int index, bool dataObject)
        {
            foreach (var elm in elements.Where(arg => arg.Id == index))
            {
                if (dataObject && IsDataObject(elm))
                {
                    return elm;
                }
                else if (!dataObject && IsDataCyble(elm))
                {
                    return elm;
                }
            }

            return null;

        }

        private IFrameElementIndexArray ElementArray(int index)
        {
            if (!dicElements.ContainsKey(index))
            {
                return null;
            }

            return dicElements[index];
        }

        #endregion

        #region Private Member

        /// <summary>
        /// Parse Frame
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="frame"></param>
        private void ParseFrame(string cyble, IList<byte> orders, byte[] frame)
        {
            var order_count = orders.Count();
            var index = posInit;
            var end = frame.Length;
            elementsData.Clear();
            for (int i = 0; i < order_count; i++)
            {
                // Each id is tried in order as an indexed frame element, then as an array element,
                // then as a cyble-string element, and an error is logged only if none applies.
                // ElementDataObject can return an element that is not an IFrameElementIndex, and
                // the cast then yields null. The indexed step is also skipped when the index has
                // reached the frame end or when Parse returns null, which leaves the id to the
                // array step.
                var elem_index = ElementDataObject(orders[i]) as IFrameElementIndex;

                if (elem_index != null && index < end)
                {
                    // index is passed by reference, so each element advances it past the bytes it
                    // consumed and the next order continues from there.
                    var res = elem_index.Parse(frame, ref index);
                    if (res != null)
                    {
                        elementsData.Add((IFrameElementValue)FrameBase.CreateFrameElementData(elem_index,res));
                        continue;
                    }
                }             
                // Only the first element with the id is tried as an array.
                var elem = Element(orders[i]) as IFrameElementIndexArray;
                if (elem != null)
                {
                    var objs = elem.Parse(frame, ref index);
                    elementsData.AddRange(objs);

                    continue;
                }

                var dataCyble = ElementDataCyble(orders[i]) as IFrameElementDataIndex;
                // Cyble-string elements are used only when a non-blank cyble string was given.
                // Their parsed Value is wrapped the same way as frame results.
                if (dataCyble != null && !string.IsNullOrWhiteSpace(cyble))
                {
                    elementsData.Add((IFrameElementValue)FrameBase.CreateFrameElementData(dataCyble,dataCyble.Parse(cyble).Value));
                    continue;
                }

                Log(Logger.Level.Error, string.Format("ParameterParser -> Parse  Error elem({0}) is null", orders[i]));
            }
        }

        internal IDataObject DataObjectAdd(int id, byte[] data)
        {
            var obj = new DataObject(id, data);
            listDataObject.Add(obj);
            return obj;
        }

        /// <summary>
        /// Reuses the first object with the id and replaces its buffer. Otherwise it appends a new
        /// object.
        /// </summary>
        internal IDataObject DataObjectAddOrUpdate(int id, byte[] data)
        {
            var lDataObj = listDataObject.Where(arg => arg.Id == id);
            if (!lDataObj.Any())
            {
                return DataObjectAdd(id, data);
            }

            var obj = lDataObj.ElementAt(0);
            obj.Buffer = data;
            return obj;
        }

        private bool IsDataObject(IFrameElement elem)
        {
            var idx = elem as IFrameElementIndex;
            var array = ElementArray(elem.Id);
            var textVarLength = elem as IFrameElementTextVarLengthIndex;

            return (idx != null || array != null || textVarLength != null);
        }

        private bool IsDataCyble(IFrameElement elem)
        {
            var mType = elem as IFrameElementDataIndex;
            return (mType != null);
        }

        /// <summary>
        /// Returns null when the parameter has no pending update, when no handler fits, or when the
        /// encoded buffer is empty. Variable-length text is checked first, then indexed elements,
        /// then arrays. Text and indexed updates always append a new object, while array updates
        /// share one object per array id, so the latest Format result replaces the earlier one.
        /// </summary>
        protected IDataObject FormatToUpdate(IDataParameter param)
        {
            if (!param.ToUpdate)
            {
                return null;
            }

            var elem = Element(param.Id);
            var indexed = elem as IFrameElementIndex;
            var array = ElementArray(param.Id);
            var textVarLength = elem as IFrameElementTextVarLengthIndex;

            IDataObject obj = null;

            if (textVarLength != null)
            {
                var buffer = textVarLength.Format(param.Update,param.Length);
                if (buffer.Count() != 0)
                {
                    obj = DataObjectAdd(textVarLength.Id, buffer);
                }
            } else if (indexed != null)
            {
                byte[] buffer = indexed.Format(param.Update);
                if (buffer.Count() != 0)
                {
                    obj = DataObjectAdd(indexed.Id, buffer);
                }
            }
            else if (array != null)
            {
                var buffer = array.Format(param.Id, param.Update);
                if (buffer.Count() != 0)
                {
                    obj = DataObjectAddOrUpdate(array.Id, buffer);
                }
            }
            else
            {
                Log(Logger.Level.Error, string.Format("ParameterParser -> FormatToUpdate  Error elem({0} is null", param.Id));
            }

            return obj;
        }

        private void InitArray(IFrameElement elem)
        {
            var array = elem as IFrameElementIndexArray;
            if (array == null)
            {
                return;
            }

            array.Init();
        }

        internal void InitArray()
        {
            listDataObject = new List<DataObject>();
            foreach (var elem in elements)
            {
                InitArray(elem);
            }
        }
        private byte[] FormatFrame(IEnumerable<IDataParameter> parameters)
        {
            // With no parameters the method returns at once, before InitArray, so the data-object
            // list keeps whatever state it already had.
            if (!parameters.Any())
            {
                return new byte[0];
            }

            InitArray();
            var buffer_size=0;
            foreach (var param in parameters)
            {
                FormatToUpdate(param);
            }

            foreach (var dataObj in listDataObject)
            {
                buffer_size += dataObj.Buffer.Length;
            }

            // Layout is one count byte, one id byte per object, then each buffer in list order.
            // Example: ids 5 (2 bytes) and 7 (3 bytes) give 2 + 3 + 2 + 1 = 8 bytes: 2, 5, 7, the
            // two bytes for 5, then the three bytes for 7.
            var buffer = new byte[buffer_size + listDataObject.Count + 1];
            for (int i = 0; i < buffer.Count(); i++)
            {
                buffer[i] = 0x2F;
            }

            int index = 0;
            // The count and the ids are cast to byte, so values above 255 keep only their low 8
            // bits.
            buffer[index++] = (byte)listDataObject.Count;
            foreach (var dataObj in listDataObject)
            {
                buffer[index++] = (byte)dataObj.Id;
            }

            foreach (var dataObj in listDataObject)
            {
                var data_size = dataObj.Buffer.Length;
                Array.Copy(dataObj.Buffer, 0, buffer, index, data_size);
                index += data_size;
            }

            return buffer;
        }
        #endregion

        private static void Log(Logger.Level level, string msg)
        {
            Logger.Instance.Log(Logger.Module.Frame, level, msg);
        }
    }
}
