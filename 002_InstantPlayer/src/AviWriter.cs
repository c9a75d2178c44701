/*
 * Writes a single-stream Motion-JPEG AVI file. The constructor writes every header at fixed byte
 * offsets, leaving counts and sizes as zero. AddFrame appends one chunk per JPEG and records its
 * offset and length. Close writes the idx1 index and then seeks back to patch the zeroed fields.
 * Calls must follow the order constructor, AddFrame any number of times, then Close exactly once;
 * the file is incomplete until Close runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace InstantPlayer
{
    /// <summary>
    /// Writes an AVI file of one Motion-JPEG video stream: each frame added is a JPEG picture of
    /// the size given; Close writes the index and the frame count.
    /// </summary>
    public class AviWriter
    {
        private FileStream m_stream;
        private BinaryWriter m_writer;
        /// <summary>
        /// Each entry is {offset of the chunk from the "movi" tag, JPEG length}, written out as one
        /// idx1 record in Close.
        /// </summary>
        private List<int[]> m_index = new List<int[]>();
        /// <summary>
        /// Holds the stream position of the "movi" tag. Index offsets are measured from here, and
        /// the LIST size field sits 4 bytes before it.
        /// </summary>
        private long m_posMovi;
        /// <summary>
        /// The largest JPEG added so far, used in Close for the suggested buffer sizes.
        /// </summary>
        private int m_nMaxFrame;

        public string Path { get; private set; }

        public AviWriter(string path, int width, int height, int frameRate)
        {
            Path = path;
            // FileMode.Create replaces any existing file at this path.
            m_stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            m_writer = new BinaryWriter(m_stream);

            // The RIFF size is written as 0 here and patched at offset 4 in Close.
            FourCC("RIFF"); m_writer.Write(0); FourCC("AVI ");
            // The hdrl size 192 is "hdrl" (4) + avih chunk (8+56) + strl LIST header (12) + strh
            // chunk (8+56) + strf chunk (8+40).
            FourCC("LIST"); m_writer.Write(4 + 64 + 12 + 64 + 48); FourCC("hdrl");
            FourCC("avih"); m_writer.Write(56);
            // frameRate must be at least 1 because it is a divisor here. For example, 30 gives
            // 33333.
            m_writer.Write(1000000 / frameRate);    // microseconds a frame
            m_writer.Write(0);
            m_writer.Write(0);
            m_writer.Write(0x10);                   // has an index
            // The avih body starts at offset 32, so this total-frames field lands at 48, and the
            // suggested-buffer field three ints later lands at 60.
            m_writer.Write(0);                      // frames, at 48
            m_writer.Write(0);
            m_writer.Write(1);                      // streams
            m_writer.Write(0);
            m_writer.Write(width);
            m_writer.Write(height);
            m_writer.Write(new byte[16]);
            FourCC("LIST"); m_writer.Write(4 + 64 + 48); FourCC("strl");
            FourCC("strh"); m_writer.Write(56);
            FourCC("vids"); FourCC("MJPG");
            m_writer.Write(0);
            m_writer.Write(0);
            m_writer.Write(0);
            m_writer.Write(1);                      // scale
            m_writer.Write(frameRate);              // rate: frames a second
            m_writer.Write(0);
            // This length field lands at 140 and the suggested-buffer int after it at 144; Close
            // patches both.
            m_writer.Write(0);                      // length in frames, at 140
            m_writer.Write(0);
            m_writer.Write(-1);
            m_writer.Write(0);
            m_writer.Write((short)0); m_writer.Write((short)0); m_writer.Write((short)width); m_writer.Write((short)height);
            FourCC("strf"); m_writer.Write(40);
            m_writer.Write(40);
            m_writer.Write(width);
            m_writer.Write(height);
            m_writer.Write((short)1);
            m_writer.Write((short)24);
            FourCC("MJPG");
            // The image size is stated as if the frame were 24-bit RGB, for example 640x480 gives
            // 921600.
            m_writer.Write(width * height * 3);
            m_writer.Write(new byte[16]);
            // The movi LIST size is 0 for now and is patched in Close once the frame data has
            // ended.
            FourCC("LIST"); m_writer.Write(0);
            m_posMovi = m_stream.Position;
            FourCC("movi");
        }

        private void FourCC(string s)
        {
            m_writer.Write(Encoding.ASCII.GetBytes(s));
        }

        public void AddFrame(byte[] jpeg)
        {
            // The offset is taken before the chunk is written, so the first frame is recorded at
            // 4, just past the "movi" tag itself.
            m_index.Add(new int[] { (int)(m_stream.Position - m_posMovi), jpeg.Length });
            m_nMaxFrame = Math.Max(m_nMaxFrame, jpeg.Length);
            FourCC("00dc");
            m_writer.Write(jpeg.Length);
            m_writer.Write(jpeg);
            // RIFF chunks are padded to an even length. A 1001-byte JPEG takes 8+1001+1 = 1010
            // bytes, while the index still records 1001.
            if ((jpeg.Length & 1) != 0)
                m_writer.Write((byte)0);
        }

        public void Close()
        {
            if (m_writer == null)
                return;
            // This marks the end of the movi data, captured before idx1 is appended, because the
            // movi LIST covers only the frames.
            long end = m_stream.Position;
            FourCC("idx1");
            m_writer.Write(m_index.Count * 16);
            foreach (int[] e in m_index)
            {
                FourCC("00dc");
                m_writer.Write(0x10);               // key frame
                m_writer.Write(e[0]);
                m_writer.Write(e[1]);
            }
            long size = m_stream.Position;
            // The RIFF size excludes its own 8-byte header, which is why 8 is subtracted from the
            // total length.
            Patch(4, (int)(size - 8));
            Patch(48, m_index.Count);
            // Adding 8 lets the buffer hold the largest frame together with its chunk header.
            Patch(60, m_nMaxFrame + 8);
            Patch(140, m_index.Count);
            Patch(144, m_nMaxFrame + 8);
            // This covers "movi" plus every frame chunk. With one 1001-byte frame it is 4+1010 =
            // 1014.
            Patch(m_posMovi - 4, (int)(end - m_posMovi));
            m_writer.Close();
            // Clearing the writer makes a second Close return at the null check without doing
            // anything.
            m_writer = null;
            m_stream = null;
        }

        private void Patch(long pos, int value)
        {
            m_stream.Position = pos;
            m_writer.Write(value);
        }
    }
}
