// Stand-in for the recorder's answers to the file-system commands of InstantPlayer's NetFS on the
// media link (recorders of company ID 0), part of the recorder in Recorder.cs. They read the same
// recorded video as the search commands (Recorder.Search.cs) and answer "cccc<answer>", with no
// camera before the answer, as NetFS reads them:
//   3005 / 3009   open (3009: open again) camera cam: 0, -1 for no such camera; 3006 closes it: 0
//   3011          which months of a year hold video of cam: twelve '1' or '0'
//   3012          which days of a month hold video of cam: 31 '1' or '0'
//   3017          which of the 1440 minutes of a day hold video of cam
// A request is "cccc<cam|YYYY-MM-DD HH:MM:SS dst>" (cam two digits, 00 month or day for a year or a
// month).
using System;
using System.Text;

internal partial class Recorder
{
    /// <summary>
    /// Answers one of InstantPlayer's file-system commands of a session.
    /// </summary>
    public void OnPlayerCommand(Session s, string code, string arg)
    {
        string[] f = arg.Trim('<', '>').Split('|');
        int camera;
        int.TryParse(f[0], out camera);
        int[] one = { camera };
        DateTime t;
        switch (code)
        {
            case "3005":
            case "3009":
                PlayerReply(s, code, (camera < 1 || camera > GetCameraCount()) ? "-1" : "0");
                break;
            case "3006":
                PlayerReply(s, code, "0");
                break;
            case "3011":
                if (f.Length > 1 && ParseTime(f[1], out t, 1))
                    PlayerReply(s, code, RecordedFlags(one, new DateTime(t.Year, 1, 1), 12, 12, d => d.AddMonths(1)));
                break;
            case "3012":
                if (f.Length > 1 && ParseTime(f[1], out t, 2))
                    PlayerReply(s, code, RecordedFlags(one, new DateTime(t.Year, t.Month, 1), 31, DateTime.DaysInMonth(t.Year, t.Month), d => d.AddDays(1)));
                break;
            case "3017":
                if (f.Length > 1 && ParseTime(f[1], out t, 3))
                    PlayerReply(s, code, RecordedFlags(one, t.Date, 1440, 1440, d => d.AddMinutes(1)));
                break;
        }
    }

    static void PlayerReply(Session s, string code, string answer)
    {
        s.Reply(Encoding.ASCII.GetBytes(code + "<" + answer + ">"));
    }
}
