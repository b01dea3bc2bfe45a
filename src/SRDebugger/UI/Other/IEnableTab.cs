namespace SRDebugger.UI.Other
{
    /// <summary>
    /// Interface that defines whether a tab should be enabled or disabled.
    /// </summary>
    public interface IEnableTab
    {
        /// <summary>
        /// When false, the tab is shown disabled.
        /// </summary>
        bool IsEnabled { get; }
    }
}
