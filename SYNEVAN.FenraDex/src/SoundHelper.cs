/*
 * Plays a named WAV file from a sound folder under BIMHelper.DesignDirectory, with PlayMsgSound as
 * a shortcut for msg.wav. Calls are serialized by a lock, and any failure is ignored.
 */
using System;
using System.IO;
using System.Media;

namespace SYNEVAN.FenraDex
{
    public static class SoundHelper
    {
        internal const string c_folder = "sound";
        internal const string c_msg = "msg.wav";
        static object se = new object();
        public static void Play(string name)
        {
            try
            {
                lock (se)
                {
                    string path = Path.Combine(Path.Combine(BIMHelper.DesignDirectory, c_folder), name);
                    // A missing file is skipped without error, so callers get no signal when a
                    // sound is absent.
                    if (File.Exists(path))
                    {
                        using (SoundPlayer p = new SoundPlayer(path))
                        {
                            p.Play();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public static void PlayMsgSound()
        {
            Play(c_msg);
        }
    }
}
