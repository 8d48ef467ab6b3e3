namespace Cyneno
{
    /// <summary>
    /// One design metric (a size, margin or font size) on the 360x640 design canvas.
    /// </summary>
    public class CynenoDesignValue
    {
        public CynenoDesignValue(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }
}
