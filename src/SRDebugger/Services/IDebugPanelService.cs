using System;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that shows, hides, loads and unloads the debug panel and switches its tabs.
    /// </summary>
    public interface IDebugPanelService
    {
        /// <summary>
        /// Fired when the panel visibility changes. Second argument is the new visibility.
        /// </summary>
        event Action<IDebugPanelService, bool> VisibilityChanged;

        /// <summary>
        /// Reports whether the panel has been loaded; the panel can be loaded without being
        /// visible.
        /// </summary>
        bool IsLoaded { get; }
        
        /// <summary>
        /// Is the panel currently showing?
        /// </summary>
        /// <returns>True if the panel is showing, false otherwise</returns>
        bool IsVisible { get; set; }

        /// <summary>
        /// Get the currently active tab, if there is one.
        /// </summary>
        DefaultTabs? ActiveTab { get; }

        /// <summary>
        /// Unload the debug panel.
        /// </summary>
        void Unload();

        /// <summary>
        /// Opens the panel on the given tab.
        /// </summary>
        void OpenTab(DefaultTabs tab);
    }
}
