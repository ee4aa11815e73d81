using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Transformer;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble
{
    /// <summary>
    /// The FDR tables of a meter; the value is the table's number in the request.
    /// </summary>
    public enum FdrType : byte
    {
        Leakage,
        Backflow,
        Peaks,
        Volume
    }

    /// <summary>
    /// One dated line of an FDR table; only the values of its table are set.
    /// </summary>
    public class FdrElement : IFdrElement
    {
        public DateTime Date { get; internal set; }

        /// <summary>
        /// Days in leakage at level 1 and at level 2
        /// </summary>
        public object Leakage1 { get; internal set; }

        public object Leakage2 { get; internal set; }

        /// <summary>
        /// Days in temporary and in permanent backflow
        /// </summary>
        public object BackflowTmp { get; internal set; }

        public object BackflowPermanent { get; internal set; }

        /// <summary>
        /// Peak flow (l/h)
        /// </summary>
        public object Peak { get; internal set; }

        /// <summary>
        /// Volume index (l)
        /// </summary>
        public object Volume { get; internal set; }
    }

    /// <summary>
    /// An FDR table read from a meter. Leakage: thresholds (2 bytes each, l/h), level 1, level 2 and
    /// validation flags, then per line a date (type G) and the days at each level. Backflow:
    /// temporary, permanent and validation flags, then per line a date and the days of each kind.
    /// Peaks: per line a date and the peak (2 bytes). Volume: per line a date and the index (4
    /// bytes). The eight flags of a byte are the last eight weeks, the oldest in bit 0.
    /// </summary>
    public class Fdr : IFdr
    {
        private static readonly DateTypeGConverter date = new DateTypeGConverter();
        private static readonly IntegerTransformer int2 = new IntegerTransformer(2);
        private static readonly IntegerTransformer int4 = new IntegerTransformer(4);

        private readonly List<IFdrElement> elements = new List<IFdrElement>();

        public Fdr(string miu, FdrType type, byte[] table)
        {
            Miu = miu;
            Type = type;
            int position = 0;
            switch (type)
            {
                case FdrType.Leakage:
                    LeakageThreshold1 = int2.TransformData(table.Skip(0).Take(2).ToArray());
                    LeakageThreshold2 = int2.TransformData(table.Skip(2).Take(2).ToArray());
                    Level1Flags = Flags(table[4]);
                    Level2Flags = Flags(table[5]);
                    ValidationLeakageFlags = Flags(table[6]);
                    position = 7;
                    break;
                case FdrType.Backflow:
                    TemporaryFlags = Flags(table[0]);
                    PermanentFlags = Flags(table[1]);
                    ValidationBackflowFlags = Flags(table[2]);
                    position = 3;
                    break;
            }
            int length = type == FdrType.Volume ? 6 : 4;
            for (; position + length <= table.Length; position += length)
            {
                var line = table.Skip(position).Take(length).ToArray();
                var element = new FdrElement { Date = (DateTime)date.TransformData(line) };
                switch (type)
                {
                    case FdrType.Leakage:
                        element.Leakage1 = line[2];
                        element.Leakage2 = line[3];
                        break;
                    case FdrType.Backflow:
                        element.BackflowTmp = line[2];
                        element.BackflowPermanent = line[3];
                        break;
                    case FdrType.Peaks:
                        element.Peak = int2.TransformData(line.Skip(2).ToArray());
                        break;
                    case FdrType.Volume:
                        element.Volume = int4.TransformData(line.Skip(2).ToArray());
                        break;
                }
                elements.Add(element);
            }
        }

        public string Miu { get; private set; }

        public FdrType Type { get; private set; }

        public IList<IFdrElement> Elements
        {
            get { return elements.AsReadOnly(); }
        }

        public object LeakageThreshold1 { get; private set; }

        public object LeakageThreshold2 { get; private set; }

        public bool[] Level1Flags { get; private set; }

        public bool[] Level2Flags { get; private set; }

        public bool[] ValidationLeakageFlags { get; private set; }

        public bool[] TemporaryFlags { get; private set; }

        public bool[] PermanentFlags { get; private set; }

        public bool[] ValidationBackflowFlags { get; private set; }

        private static bool[] Flags(byte value)
        {
            return Enumerable.Range(0, 8).Select(bit => (value & (1 << bit)) != 0).ToArray();
        }
    }

    /// <summary>
    /// The answer that carries an FDR table.
    /// </summary>
    public class FdrFrame : FrameBase
    {
        public FdrFrame(string miu, Header header, FdrType type, byte[] records)
            : base(miu, header, 0)
        {
            Fdr = new Fdr(miu, type, records.Skip(1).ToArray());
            ParseInfoBloc(new byte[] { 0x2F });
        }

        public Fdr Fdr { get; private set; }

        public override string Type => "Fdr " + Fdr.Type;

        public override FrameManager.Norm Norm => FrameManager.Norm.En13757_3;

        public override FrameManager.Frame Frame => FrameManager.Frame.MBusBloc;

        public override IFrameKey FrameKey => new FrameKey(FrameManager.Frame.MBusBloc, (byte)Fdr.Type);

        protected override IList<IFrameElement> Elements(ProductType productType)
        {
            return new List<IFrameElement>();
        }
    }
}
