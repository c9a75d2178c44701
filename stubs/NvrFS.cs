// Stand-in for NvrFS, the recorder's local file-system library that InstantPlayer reads when it
// runs on the recorder itself (not "Remote"). This machine has no recorder disk: Open fails (it
// answers 1 on success), and the reads answer an error (0 is success).
public static class NvrFS
{
    public static int Open(int mode)
    {
        return 0;
    }

    public static void Close()
    {
    }

    public static int CameraOpen(char[] camera)
    {
        return -1;
    }

    public static int Read_Day(char[] camera, int year, int month, byte[] days)
    {
        return -1;
    }

    public static int Read_Hour(char[] camera, int year, int month, int day, byte[] hours)
    {
        return -1;
    }

    public static int Read_Minute(char[] camera, int year, int month, int day, int hour, int nDay, byte[] minutes)
    {
        return -1;
    }
}
