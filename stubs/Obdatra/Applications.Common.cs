// Stand-in for the product's Torrimex.Obdatra.Applications.Common: the pane that holds an
// application's canvas and its controller, the UI mediator base and the cursor manager.
using System;
using System.Windows.Forms;
using Torrimex.Obdatra.Common.UI;

namespace Torrimex.Obdatra.Applications.Common
{
    /// <summary>The pane of one application: its controller and its soft-key menu.</summary>
    public class PaneBaseControl : UserControl
    {
        public PaneBaseControl()
        {
            ApplicationMenu = new SoftKeyMenu();
        }

        public object Controller { get; set; }
        public SoftKeyMenu ApplicationMenu { get; private set; }
    }

    public abstract class AbstractUIMediator
    {
    }

    public enum CursorType
    {
        Normal,
        Zoom,
        Bump
    }

    [Flags]
    public enum CursorFeature
    {
        None = 0,
        SetAndSuppress = 1
    }

    /// <summary>The display's cursor: its kind, its features and whether it shows.</summary>
    public class CursorManager
    {
        public static readonly CursorManager Instance = new CursorManager();

        private CursorManager()
        {
            IsCursorShowing = true;
        }

        public CursorType CursorType { get; set; }
        public CursorFeature Features { get; set; }
        public bool IsCursorShowing { get; private set; }

        public Cursor ViewCursor
        {
            get { return Cursors.Cross; }
        }

        public bool HasFeature(CursorFeature feature)
        {
            return (Features & feature) == feature;
        }

        public void CursorShowing(bool show)
        {
            IsCursorShowing = show;
        }
    }
}
