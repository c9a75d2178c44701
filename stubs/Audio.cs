// Stand-ins for AUDIO, the sound-output library (NVRClient, InstantPlayer), and AUDIO_DATA, the
// window messages to the keep-alive watchdog ("WakeUP") and the SystemInfo program. There is no
// sound device here: AUDIO keeps the format it was opened with and counts the sound it is given.
// No other program's window exists here, so FindWindow finds none; the messages are counted.
using System;
using System.Threading;

public static unsafe class AUDIO
{
    static long s_nBytes;
    static int s_nBuffers;

    public static int Channels { get; private set; }
    public static int SampleRate { get; private set; }
    public static int BitsPerSample { get; private set; }
    public static bool IsOpen { get; private set; }

    /// <summary>Bytes played since InitAudio.</summary>
    public static long BytesPlayed
    {
        get { return Interlocked.Read(ref s_nBytes); }
    }

    /// <summary>Buffers played since InitAudio.</summary>
    public static int BuffersPlayed
    {
        get { return s_nBuffers; }
    }

    public static void InitAudio(int channels, int sampleRate, int bitsPerSample)
    {
        Channels = channels;
        SampleRate = sampleRate;
        BitsPerSample = bitsPerSample;
        Interlocked.Exchange(ref s_nBytes, 0);
        Interlocked.Exchange(ref s_nBuffers, 0);
        IsOpen = true;
    }

    public static void Play(byte* buffer, int length)
    {
        if (!IsOpen || buffer == null || length <= 0)
            return;
        Interlocked.Add(ref s_nBytes, length);
        Interlocked.Increment(ref s_nBuffers);
    }

    public static void FreeAudio()
    {
        IsOpen = false;
    }
}

public static class AUDIO_DATA
{
    public const int WM_CLOSE = 0x0010;

    static int s_nMessages;

    /// <summary>Keep-alive and other messages sent since start.</summary>
    public static int MessagesSent
    {
        get { return s_nMessages; }
    }

    public static IntPtr FindWindow(string className, string windowName)
    {
        return IntPtr.Zero;
    }

    public static void SendKeepAliveMessage(IntPtr hWnd, int milliseconds)
    {
        if (hWnd != IntPtr.Zero)
            Interlocked.Increment(ref s_nMessages);
    }

    public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
        if (hWnd != IntPtr.Zero)
            Interlocked.Increment(ref s_nMessages);
        return IntPtr.Zero;
    }
}
