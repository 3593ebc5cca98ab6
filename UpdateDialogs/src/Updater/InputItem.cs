using System.Windows.Controls;

namespace Updater
{
    /// <summary>
    /// One input page a custom command asks for: its header and its content.
    /// </summary>
    public class InputItem
    {
        public string InputPageHeaderText { get; set; }

        public Panel InputPageControlContent { get; set; }
    }
}
