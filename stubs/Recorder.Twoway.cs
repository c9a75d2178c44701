// Two-way audio of the recorder stand-in (Recorder.cs): a client talks through a camera's speaker.
// It opens the link (1217cc, cc the camera number), sends the sound it captures (1218cc, a 4-byte
// little-endian length, then that many bytes of 8 kHz 16-bit mono PCM) and closes the link (1219cc).
// A camera with sound (device.xml <Audio>1</Audio>) takes one talker at a time: 1217 answers
// "cc,0" when the link is open and "cc,1" when it is refused (no such camera, no sound, or another
// connection talks to it); 1219 answers "cc,0". Sound on an open link is counted per camera
// (TalkBytes), sound on no link is dropped.
using System;
using System.Text;

internal partial class Recorder
{
    /// <summary>The connection that talks to each camera (index No-1), or null.</summary>
    readonly Session[] m_talkers = new Session[64];
    /// <summary>The bytes of sound each camera played (index No-1).</summary>
    public readonly long[] TalkBytes = new long[64];

    void OnTwowayCommand(Session s, string code, byte[] cmd)
    {
        int no;
        if (cmd.Length < 6 || !int.TryParse(Encoding.ASCII.GetString(cmd, 4, 2), out no) || no < 1 || no > 64)
            return;
        lock (this)
        {
            Session talker = m_talkers[no - 1];
            if (talker != null && !talker.Link.IsOpen(talker))
                talker = m_talkers[no - 1] = null;
            if (code == "1217")
            {
                LiveCamera c = FindLiveCamera(no);
                bool bOpen = c != null && c.Audio && (talker == null || talker == s);
                if (bOpen)
                    m_talkers[no - 1] = s;
                s.Reply(Encoding.ASCII.GetBytes(string.Format("1217{0:00},{1}", no, bOpen ? 0 : 1)));
            }
            else if (code == "1218")
            {
                if (talker != s || cmd.Length < 10)
                    return;
                int len = BitConverter.ToInt32(cmd, 6);
                if (len > 0 && len <= cmd.Length - 10)
                    TalkBytes[no - 1] += len;
            }
            else
            {
                if (talker == s)
                    m_talkers[no - 1] = null;
                s.Reply(Encoding.ASCII.GetBytes(string.Format("1219{0:00},0", no)));
            }
        }
    }
}
