namespace PrinoVex.Gadgets
{
    using System.Windows.Forms;

    public enum Choice
    {
        OK = MessageBoxButtons.OK
    }

    public enum IconType
    {
        Information = MessageBoxIcon.Information,
        Error = MessageBoxIcon.Error
    }

    public static class Util
    {
        /// <summary>Shows a modal message box with that title, text, buttons and icon.</summary>
        public static void ShowAlert(string appName, string title, string text, Choice choice, IconType icon)
        {
            MessageBox.Show(text, title, (MessageBoxButtons)choice, (MessageBoxIcon)icon);
        }
    }
}
