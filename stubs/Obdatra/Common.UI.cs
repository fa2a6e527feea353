// Stand-in for the product's Torrimex.Obdatra.Common.UI: the soft-key menu and its buttons.
using System.Collections.Generic;

namespace Torrimex.Obdatra.Common.UI
{
    public enum ButtonState
    {
        Enabled,
        Disabled
    }

    public class MultiButton
    {
        public MultiButton(string menu, string name)
        {
            Menu = menu;
            Name = name;
        }

        public string Menu { get; private set; }
        public string Name { get; private set; }
        public ButtonState State { get; set; }
        public string AdditionalButtonText { get; set; }
    }

    /// <summary>The buttons of a pane's application menu.</summary>
    public class SoftKeyMenu : List<MultiButton>
    {
        public MultiButton GetButton(string menu, string name)
        {
            return Find(b => b.Menu == menu && b.Name == name);
        }
    }
}
