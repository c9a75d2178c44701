/*
 * Sets recorded minutes for two channels, hands them to a docked TimeBar with channel labels and
 * flags, and runs it in a form. Axis clicks, cursor clicks and cursor drags share one handler that
 * reads the bar's current minute of the day.
 */
using System;
using System.Windows.Forms;
using TimeBarUserControl;

// Shows a TimeBar with two channels of recorded minutes and writes the minute the user clicks.
static class Program
{
    [STAThread]
    static void Main()
    {
        // Rows are channels and columns are the 1440 minutes of a day; 1 marks a recorded minute.
        byte[,] minutes = new byte[2, 1440];
        for (int m = 8 * 60; m < 12 * 60; m++) minutes[0, m] = 1;   // CH 1: 08:00-12:00
        for (int m = 10 * 60; m < 18 * 60; m++) minutes[1, m] = 1;  // CH 2: 10:00-18:00

        TimeBar bar = new TimeBar();
        bar.Dock = DockStyle.Fill;
        bar.init(2, 24, new string[] { "CH 1", "CH 2" }, new bool[] { true, true }, minutes);

        EventHandler write = delegate
        {
            uint t = bar.getTimeIndex();
            // Example: index 615 prints 10:15.
            Console.WriteLine("{0:00}:{1:00}", t / 60, t % 60);
        };
        bar.Event_panelAxisMouseClick += write;
        bar.Event_panelCursorMouseClick += write;
        bar.Event_panelCursorMouseDrag += write;

        Form form = new Form();
        form.Text = "TimeBar example";
        form.ClientSize = new System.Drawing.Size(760, 176);
        form.Controls.Add(bar);
        Application.Run(form);
    }
}
