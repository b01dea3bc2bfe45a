// Stand-in for the engine's UnityEngine.UI.ToggleGroup: at most one of its toggles is on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            // A toggle that is not registered goes through here, unlike Unity, which throws
            // ArgumentException for it.
            foreach (var other in toggles.ToArray())
                if (other != toggle) other.isOn = false;
        }

        public bool AnyTogglesOn()
        {
            return toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t.isOn);
        }

        public void SetAllTogglesOff()
        {
            foreach (var toggle in toggles.ToArray()) toggle.isOn = false;
        }
    }
}
