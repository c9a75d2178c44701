/*
 * Exercises the TimeBar control on a real shown form, feeding it a two-channel minute table and
 * driving it through its public methods and synthetic mouse events. ShowBar builds the same bar
 * for every test, and Raise calls the protected mouse handlers by reflection so the bar's events
 * fire as if from the user. Each test owns and disposes its form, so nothing is shared between
 * tests.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TimeBarUserControl;
using Xunit;

public class TimeBarTests
{
    static TimeBar ShowBar(Form form)
    {
        // One row per channel and one byte per minute of a day (24 × 60 = 1440): channel 0 holds 1
        // for minutes 600 to 699, and channel 1 stays all zero.
        byte[,] minutes = new byte[2, 1440];
        for (int m = 600; m < 700; m++) minutes[0, m] = 1;
        TimeBar bar = new TimeBar();
        bar.init(2, 24, new string[] { "CH 1", "CH 2" }, new bool[] { true, true }, minutes);
        form.Controls.Add(bar);
        form.Show();
        Application.DoEvents();
        return bar;
    }

    static void Raise(Control c, string method, MouseEventArgs e)
    {
        // The mouse handlers are protected on Control, so they are found as non-public instance
        // methods taking one MouseEventArgs and invoked on the given control.
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(MouseEventArgs) }, null).Invoke(c, new object[] { e });
    }

    static Button FindButton(Control parent, string text)
    {
        foreach (Control c in parent.Controls)
        {
            if (c is Button && c.Text == text) return (Button)c;
            Button b = FindButton(c, text);
            if (b != null) return b;
        }
        return null;
    }

    [Fact]
    public void ClickDragSetTimeAndRangeButtons()
    {
        using (Form form = new Form())
        {
            TimeBar bar = ShowBar(form);
            Assert.Equal(1, bar.getCameraEvent(0, 650));
            Assert.Equal(0, bar.getCameraEvent(1, 650));

            // 9999 lies outside 0 to 1439, so an unchanged value shows the handler never ran.
            uint clicked = 9999, dragged = 9999;
            bar.Event_panelCursorMouseClick += delegate { clicked = bar.getTimeIndex(); };
            bar.Event_panelCursorMouseDrag += delegate { dragged = bar.getTimeIndex(); };

            // A click on the cursor strip half-way along the axis: the whole day is shown, so
            // the pixel maps straight into the minute table.
            Control axis = bar.Controls["panelAxis"];
            int half = axis.Width / 2;
            Raise(bar.Controls["panelCursor"], "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, axis.Left + half, 5, 0));
            Assert.Equal(bar.m_npPix2Time[half], clicked);
            // With 1440 minutes across the whole axis, the midpoint falls near minute 720, hence
            // the 700 to 740 window.
            Assert.InRange((int)clicked, 700, 740);

            // Dragging the time indicator a quarter of the axis to the left.
            Control point = bar.Controls["panelCursorPoint"];
            // The drag starts from the indicator's centre, which the click moved to pixel half. On
            // a 400-pixel axis it ends at pixel 200 − 100 = 100.
            Raise(point, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.Width / 2, 5, 0));
            Raise(point, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, point.Width / 2 - axis.Width / 4, 5, 0));
            Raise(point, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 5, 0));
            Assert.Equal(bar.m_npPix2Time[half - axis.Width / 4], dragged);

            // A click on the axis whose handler fails does not shut out the clicks after it.
            int nAxisClicks = 0;
            // Only the first call throws. The exception does not reach Raise, and the count of 2
            // shows the second click still reaches the handler.
            bar.Event_panelAxisMouseClick += delegate { if (nAxisClicks++ == 0) throw new InvalidOperationException(); };
            Raise(axis, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, half, 5, 0));
            Raise(axis, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, half, 5, 0));
            Assert.Equal(2, nAxisClicks);

            bar.setTimeIndex(630);
            Assert.Equal(630u, bar.getTimeIndex());

            // "+" narrows the shown range from the whole day to 12 hours, "-" widens it again.
            Assert.Equal(1, bar.finalPageNum);
            FindButton(bar, "+").PerformClick();
            Assert.Equal(2, bar.finalPageNum);
            // The second "-" at the whole day leaves the page count at 1, so widening stops at the
            // full range.
            FindButton(bar, "-").PerformClick();
            FindButton(bar, "-").PerformClick();
            Assert.Equal(1, bar.finalPageNum);
        }
    }

    [Fact]
    public void TimesOutOfRangeAndChannelsWithoutData()
    {
        using (Form form = new Form())
        {
            TimeBar bar = ShowBar(form);
            // 2000 is past the last minute of the day, so the index is clamped to 1439.
            bar.setTimeIndex(2000);
            Assert.Equal(1439u, bar.getTimeIndex());

            bar.clearAll();
            Assert.Equal(0u, bar.getTimeIndex());
            Assert.Equal(0, bar.getCameraEvent(0, 650));
        }
    }

    [Fact]
    public void SeparateAndOneChannelModes()
    {
        using (Form form = new Form())
        {
            TimeBar bar = ShowBar(form);
            bar.setSeparateMode(true);
            Assert.False(bar.Controls["panelCursor"].Visible);
            bar.setTimeIndexByChannel(100, 1);
            bar.setSeparateMode(false);
            Assert.True(bar.Controls["panelCursor"].Visible);

            // One-channel mode keeps channel 0 only: another index is dropped.
            bar.setModeOneChannel();
            // The same day array goes to both calls, so only the channel index differs between
            // them.
            byte[] day = new byte[1440];
            day[10] = 3;
            bar.initChannel(1, "CH 2", true, day);
            Assert.Equal(0, bar.getCameraEvent(0, 10));
            bar.initChannel(0, "CH 1", true, day);
            Assert.Equal(3, bar.getCameraEvent(0, 10));
        }
    }
}
