namespace Galrivan.RWCybleTool.Utils.Transformer
{
    /// <summary>
    /// Write-only integer field: reads always return 0 while writes encode as IntegerTransformer
    /// does.
    /// </summary>
    public class IntegerOneWayUpTransformer : IntegerTransformer
    {
        public IntegerOneWayUpTransformer(int length) : base(length)
        {
        }

        public override object TransformData(byte[] data)
        {
            return 0;
        }
    }
}
