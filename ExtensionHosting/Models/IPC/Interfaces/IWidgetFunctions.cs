namespace ExtensionHosting.Models.IPC.Interfaces
{
    /// <summary>
    /// What a widget process serves on the endpoint named by its instance id.
    /// </summary>
    public interface IWidgetFunctions
    {
        void ApplySkin(string skinFile, string skinData);

        void SetWindowPosition(int left, int top);

        void SetWindowTopMost(bool topMost);

        void SetWindowForeground();

        string GetSaveableData();

        void Exit();
    }
}
