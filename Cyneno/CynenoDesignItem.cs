/*
 * Two row metrics; DFAItemViewCell sets its progress layout's HeightRequest from
 * DreamProgressHeightRequest.Value.
 */
namespace Cyneno
{
    /// <summary>
    /// List row metrics.
    /// </summary>
    public static class CynenoDesignItem
    {
        public static readonly CynenoDesignValue ItemHeight = new CynenoDesignValue(72);
        public static readonly CynenoDesignValue DreamProgressHeightRequest = new CynenoDesignValue(6);
    }
}
