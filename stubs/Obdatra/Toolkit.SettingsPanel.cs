// Stand-in for the product's Torrimex.Toolkit.SettingsPanel: the attribute that marks a property
// for the settings panel.
using System;

namespace Torrimex.Toolkit.SettingsPanel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingAttribute : Attribute
    {
    }
}
