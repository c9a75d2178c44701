// Stand-in for EventViewer, the event-list window library NVRClient calls: a small form listing the
// events inserted (type, server, camera, time), newest first, with the picture of the selected one,
// shown by ShowEventViewer. Closing the form hides it.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public static class EventViewer
{
    static Form s_form;
    static ListView s_list;
    static PictureBox s_picture;

    /// <summary>The authority last set (1: the user may use the viewer).</summary>
    public static int Authority { get; private set; }

    public static void CreateEventViewer(IntPtr hWnd)
    {
        if (s_form != null && !s_form.IsDisposed)
            return;
        s_form = new Form();
        s_form.Text = "Event Viewer";
        s_form.ShowInTaskbar = false;
        s_form.Size = new System.Drawing.Size(840, 320);
        s_form.Owner = Control.FromHandle(hWnd) as Form;
        s_list = new ListView();
        s_list.Dock = DockStyle.Fill;
        s_list.View = View.Details;
        s_list.FullRowSelect = true;
        s_list.Columns.Add("Type", 80);
        s_list.Columns.Add("Server", 130);
        s_list.Columns.Add("Camera", 130);
        s_list.Columns.Add("Time", 150);
        s_list.SelectedIndexChanged += delegate { ShowPicture(); };
        s_picture = new PictureBox();
        s_picture.Dock = DockStyle.Right;
        s_picture.Width = 320;
        s_picture.SizeMode = PictureBoxSizeMode.Zoom;
        s_picture.BackColor = Color.Black;
        s_form.Controls.Add(s_list);
        s_form.Controls.Add(s_picture);
        s_form.FormClosing += delegate(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                s_form.Hide();
            }
        };
        GC.KeepAlive(s_form.Handle);    // the window exists from here on, so other threads can insert
    }

    public static void DestroyEventViewer()
    {
        if (s_form != null)
            s_form.Dispose();
        s_form = null;
        s_list = null;
        s_picture = null;
    }

    /// <summary>
    /// 1 while the viewer is shown, else 0.
    /// </summary>
    public static int IsShowEventViewer()
    {
        Form f = s_form;
        return f != null && !f.IsDisposed && f.Visible ? 1 : 0;
    }

    public static void SetAuthority(int authority)
    {
        Authority = authority;
    }

    /// <summary>
    /// show 1 shows the viewer, 0 hides it.
    /// </summary>
    public static void ShowEventViewer(int show)
    {
        if (s_form == null || s_form.IsDisposed)
            return;
        if (show != 0)
        {
            s_form.Show();
            s_form.BringToFront();
        }
        else
            s_form.Hide();
    }

    /// <summary>
    /// Lists one event: type 1 motion, 2 sensor, 4 alarm, 16 disk; data holds the event's picture
    /// (a JPEG of size bytes), shown while the event is selected.
    /// </summary>
    public static void InsertEventMsg(int type, string server, string camera, string time, byte[] data, int size)
    {
        Form f = s_form;
        if (f == null || f.IsDisposed)
            return;
        if (f.InvokeRequired)
        {
            f.BeginInvoke((MethodInvoker)delegate { InsertEventMsg(type, server, camera, time, data, size); });
            return;
        }
        string name;
        switch (type)
        {
            case 1: name = "Motion"; break;
            case 2: name = "Sensor"; break;
            case 4: name = "Alarm"; break;
            case 16: name = "Disk"; break;
            default: name = type.ToString(); break;
        }
        ListViewItem item = new ListViewItem(new string[] { name, server, camera, time });
        if (data != null && size > 0 && size <= data.Length)
        {
            byte[] jpeg = new byte[size];
            Buffer.BlockCopy(data, 0, jpeg, 0, size);
            item.Tag = jpeg;
        }
        s_list.Items.Insert(0, item);
        if (s_list.SelectedItems.Count == 0)
            ShowPicture(item);
    }

    static void ShowPicture()
    {
        if (s_list.SelectedItems.Count > 0)
            ShowPicture(s_list.SelectedItems[0]);
    }

    static void ShowPicture(ListViewItem item)
    {
        Image old = s_picture.Image;
        s_picture.Image = null;
        byte[] jpeg = item.Tag as byte[];
        if (jpeg != null)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(jpeg))
                using (Image img = Image.FromStream(ms))
                    s_picture.Image = new Bitmap(img);
            }
            catch (ArgumentException)
            {
                // not a picture
            }
        }
        if (old != null)
            old.Dispose();
    }
}
