namespace Cyneno.ThemePurple
{
    /// <summary>
    /// Texts of the 1-tap create button: idle, creating and done.
    /// </summary>
    public static class PurpleWizardString
    {
        public const string Add_to_my_plan_text = "Add to my plan";
        public const string Creating_text = "Creating...";
        public const string Done_text = "Done!";
    }
}
