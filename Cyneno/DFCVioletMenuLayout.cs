namespace Cyneno
{
    /// <summary>
    /// Menu of the violet theme (CynenoSetting.IsVioletTheme, never on); it has no contents.
    /// </summary>
    public class DFCVioletMenuLayout : DFALayout
    {
        private static DFCVioletMenuLayout _instance;
        public static DFCVioletMenuLayout Instance => _instance ?? (_instance = new DFCVioletMenuLayout());

        private DFCVioletMenuLayout()
        {
        }

        /// <summary>
        /// Called on logout to start the next sign-in from a fresh menu; nothing to reset.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
