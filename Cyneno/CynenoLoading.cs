namespace Cyneno
{
    /// <summary>
    /// Sign-in activity indicator, Y counted up from the bottom edge.
    /// </summary>
    public static class CynenoLoading
    {
        public static readonly CynenoDesignRectangle CynenoLoadingActivityIndicator = new CynenoDesignRectangle(160, 120, 40, 40);
    }
}
