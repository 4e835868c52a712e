namespace ExtensionHosting.Models.Core
{
    /// <summary>
    /// The data a widget saves: its window position and its own settings as JSON.
    /// </summary>
    public class WidgetSaveRepository
    {
        public int WindowLeft { get; set; }

        public int WindowTop { get; set; }

        public string WidgetExtensionSaveableData { get; set; }
    }
}
