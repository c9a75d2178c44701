// Stand-ins for three third-party controls NuGet does not serve: scrollbar.scroll (SearchOne's
// digital-zoom scroll bars, on a framework ScrollBar), DOALibrary.DOATransparentLabel (SearchOne's
// title, on a Label) and SkinFramework.SkinningManager (InstantPlayer's skin component, which
// changes nothing here).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace scrollbar
{
    /// <summary>
    /// A thin scroll bar: setInit chooses the direction and the length, the range and the value
    /// are read and set by method, and Scroll tells of a move by the user.
    /// </summary>
    public class scroll : Control
    {
        ScrollBar m_bar;
        public event EventHandler Scroll;

        public scroll()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetBar(new HScrollBar());
        }

        void SetBar(ScrollBar bar)
        {
            if (m_bar != null)
            {
                Controls.Remove(m_bar);
                m_bar.Dispose();
            }
            m_bar = bar;
            m_bar.Dock = DockStyle.Fill;
            m_bar.Scroll += delegate { if (Scroll != null) Scroll(this, EventArgs.Empty); };
            Controls.Add(m_bar);
        }

        /// <summary>
        /// A vertical or horizontal bar, length pixels long (as thick as the control is now),
        /// stepping by step, over min..max.
        /// </summary>
        public void setInit(bool vertical, int length, int step, int min, int max)
        {
            int thickness = Math.Min(Width, Height);
            SetBar(vertical ? (ScrollBar)new VScrollBar() : new HScrollBar());
            Size = vertical ? new Size(thickness, length) : new Size(length, thickness);
            m_bar.SmallChange = Math.Max(1, step);
            m_bar.LargeChange = Math.Max(1, step);
            setRange(min, max);
        }

        public Color CursorColor { get; private set; }

        /// <summary>The colours of the track and of the thumb (kept).</summary>
        public void setColor(Color back, Color cursor)
        {
            if (back != Color.Empty)
                BackColor = back;
            CursorColor = cursor;
        }

        /// <summary>The values run from min to max (the largest value the user can scroll to).</summary>
        public void setRange(int min, int max)
        {
            max = Math.Max(min, max);
            m_bar.Minimum = min;
            m_bar.Maximum = max + m_bar.LargeChange - 1;
            m_bar.Value = Math.Min(Math.Max(m_bar.Value, min), max);
        }

        public void setValue(int value)
        {
            m_bar.Value = Math.Min(Math.Max(value, m_bar.Minimum), getMaximum());
        }

        public int getValue()
        {
            return m_bar.Value;
        }

        public int getMaximum()
        {
            return m_bar.Maximum - m_bar.LargeChange + 1;
        }
    }
}

namespace DOALibrary
{
    /// <summary>
    /// A label with the caption, shape and motion settings of the original; Caption is its text.
    /// </summary>
    public class DOATransparentLabel : Label
    {
        public enum MoveType { MoveTypeNone }
        public enum ShapeBorderStyles { ShapeBorderRectangle }
        public enum TextAlignment { TextAlignLeft }

        TextAlignment m_align;

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public Color DimmedColor { get; set; }
        public MoveType Moving { get; set; }
        public bool MovingActive { get; set; }
        public int Opacity { get; set; }
        public int Radius { get; set; }
        public ShapeBorderStyles ShapeBorderStyle { get; set; }

        public new TextAlignment TextAlign
        {
            get { return m_align; }
            set { m_align = value; base.TextAlign = ContentAlignment.MiddleLeft; }
        }
    }
}

namespace SkinFramework
{
    public enum DefaultSkin { Mac }

    /// <summary>Keeps its settings; the forms keep the system's look.</summary>
    public class SkinningManager : Component
    {
        public DefaultSkin DefaultSkin { get; set; }
        public Form ParentForm { get; set; }
    }
}
