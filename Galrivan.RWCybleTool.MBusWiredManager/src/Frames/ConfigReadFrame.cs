using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Intelis;
using Galrivan.RWCybleTool.Utils.Transformer;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames
{
    /// <summary>
    /// The configuration blocks read from a meter. The element table is the configuration layout:
    /// block id, length and coding of each block.
    /// </summary>
    public class ConfigReadFrame : FrameConfigReferenceBase
    {
        private static readonly InteliswMBusConfigParser parser;

        private readonly byte[] orders;

        static ConfigReadFrame()
        {
            Add(Reference.VOLUME, new IntegerTransformer(4));
            Add(Reference.PULSE_WEIGHT, new IntegerTransformer(2));
            Add(new FrameElementTextIndex((int)Reference.CUSTOMER_ID, Reference.CUSTOMER_ID.ToString(), 12, Name(Reference.CUSTOMER_ID), false));
            Add(Reference.DATE_TIME, new DateTypeFConverter());
            Add(Reference.PRIMARY_ADDRESS, new ByteTransformer());
            Add(Reference.ALARMS, new WiredAlarmsConverter());
            Add(Reference.LEAKAGE, new IntegerTransformer(2));
            Add(Reference.PEAK_FLOW_THRESHOLD, new IntegerTransformer(2));
            Add(Reference.TIME_OF_USE, new ByteArrayToStringTransformer(12));
            Add(Reference.BILLING, new ByteArrayToStringTransformer(8));
            Add(Reference.VOLUME_ABOVE_THRESHOLD, new IntegerTransformer(3));
            Add(Reference.VOLUME_BELOW_THRESHOLD, new IntegerTransformer(3));
            Add(Reference.ENCRYPTION, new ByteTransformer());
            Add(Reference.TEST_MODE, new ByteTransformer());
            Add(Reference.TEST_116, new ByteTransformer());
            Add(Reference.INSTALL, new ByteTransformer());
            Add(Reference.LABO_INFORMATION, new ByteArrayToHexAsciiTransformer(20));
            Add(Reference.BATTERY, new ByteTransformer());
            Add(Reference.DISPLAY, new ByteArrayToHexAsciiTransformer(2));
            Add(Reference.MEDIUM, new ByteTransformer());
            Add(Reference.UNCORRECTED, new ByteTransformer());
            Add(Reference.PULSE_X10, new ByteTransformer());
            Add(Reference.US_WATER_TEMP, new ByteArrayToHexAsciiTransformer(8));
            Add(Reference.US_K_FLOW_SENSITIVITY, new FloatTransformer());
            Add(Reference.US_CLQ_FLOW_SENSITIVITY, new FloatTransformer());
            Add(Reference.US_TYPES_N_RATIO, new ByteArrayToHexAsciiTransformer(4));
            parser = new InteliswMBusConfigParser(elements, dicElements);
        }

        /// <param name="miu">The meter</param>
        /// <param name="header">The fixed header of the answer</param>
        /// <param name="orders">The blocks asked for, in their order</param>
        /// <param name="records">The records of the answer</param>
        public ConfigReadFrame(string miu, Header header, byte[] orders, byte[] records)
            : base(miu, header, 0)
        {
            this.orders = orders;
            // The header's alarms first: this clears the values.
            ParseInfoBloc(new byte[] { 0x2F });
            Parse(orders, records);
        }

        public override string Type => "ConfigRead";

        public override FrameManager.Norm Norm => FrameManager.Norm.En13757_3;

        public override FrameManager.Frame Frame => FrameManager.Frame.ConfigReadFrame;

        public override IFrameKey FrameKey => new FrameKey(FrameManager.Frame.ConfigReadFrame);

        protected override IParameterParser Parser => parser;

        /// <summary>
        /// Every block of the layout.
        /// </summary>
        public static byte[] AllBlocks
        {
            get { return elements.Select(elem => (byte)elem.Id).ToArray(); }
        }

        /// <summary>
        /// The blocks of a product: the ultrasonic ones (70 and above) are Intelis only.
        /// </summary>
        public static byte[] Blocks(ProductType product)
        {
            return AllBlocks.Where(id => id < (byte)Reference.US_WATER_TEMP || IntelisHelper.IsIntelis(product)).ToArray();
        }

        protected override byte[] Orders(List<byte> blocksFrame = null)
        {
            return blocksFrame != null ? blocksFrame.ToArray() : orders;
        }

        /// <summary>
        /// The layout's parameters of the given blocks, with their default values.
        /// </summary>
        public static IEnumerable<IDataParameter> Parameters(byte[] blocks)
        {
            return GetParameters(blocks);
        }

        public static bool Update(int id, string value)
        {
            return UpdateConfigurationElement(id, value);
        }

        /// <summary>
        /// The bytes that write the parameters marked ToUpdate.
        /// </summary>
        public static byte[] Format(IEnumerable<IDataParameter> parameters)
        {
            return Format(parser, parameters);
        }

        /// <summary>
        /// Length in bytes of a block, 0 when the layout has no such block.
        /// </summary>
        public static int Length(int id)
        {
            var elem = elements.FirstOrDefault(arg => arg.Id == id) as FrameElement;
            return elem == null ? 0 : elem.transformer.Length;
        }

        private static void Add(Reference reference, IDataTransformer transformer)
        {
            Add(new FrameElementIndex((int)reference, reference.ToString(), transformer, Name(reference)));
        }

        private static string Name(Reference reference)
        {
            return Resources.ResxStrings.ResourceManager.GetString(reference.ToString()) ?? reference.ToString();
        }
    }
}
