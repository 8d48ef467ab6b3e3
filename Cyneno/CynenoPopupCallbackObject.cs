namespace Cyneno
{
    /// <summary>
    /// Sender of the dialog callbacks: the button chosen and the check box state.
    /// </summary>
    public class CynenoPopupCallbackObject
    {
        public bool Result { get; set; }
        public bool CheckBoxResult { get; set; }
    }
}
