// Stand-in for the Unity engine (not Unity): textures keep the image's size and bytes, sprites name
// them, audio is PCM in memory; AudioSource plays silently on game time, Microphone records silence.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, RGB24 = 3, ETC2_RGBA8 = 47 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] image;
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// The format, mipmap and linear arguments are ignored, whereas Unity's Texture2D keeps its
        /// format and builds a mipmap chain when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }

        /// <summary>Reads the size of a PNG or JPEG; other data gives Unity's 8x8 "broken image".</summary>
        public bool LoadImage(byte[] data)
        {
            image = null;
            if (data == null || data.Length < 24) return Broken();
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                // Here, as for JPEG below, only the size is read from the header and the bytes are
                // kept as given, whereas Unity decodes the pixels into the texture.
                w = BigEndian(data, 16); h = BigEndian(data, 20); image = data;
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) return Broken();
                    int marker = data[i + 1], length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; image = data;
                        return true;
                    }
                    i += 2 + length;
                }
            return Broken();
        }
        bool Broken() { w = h = 8; return false; }
        static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }
    }

    public sealed class Sprite : Object
    {
        static readonly Dictionary<string, Sprite> placeholders = new Dictionary<string, Sprite>();
        public Texture2D texture { get; private set; }
        internal bool placeholder;
        /// <summary>
        /// The rect and pivot are ignored, whereas a Unity sprite keeps them and covers only that
        /// rect of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }

        /// <summary>A blank art asset named in prefab data.</summary>
        internal static Sprite Placeholder(string name)
        {
            Sprite s;
            if (!placeholders.TryGetValue(name, out s))
                placeholders[name] = s = new Sprite { name = name, texture = new Texture2D(1, 1), placeholder = true };
            return s;
        }
    }

    public enum AudioType { MPEG = 13, WAV = 20 }

    public sealed class AudioClip : Object
    {
        internal float[] data;
        int channelCount, rate;
        public int samples { get { return data.Length / channelCount; } }
        public int channels { get { return channelCount; } }
        public int frequency { get { return rate; } }
        public float length { get { return (float)samples / rate; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, data = new float[lengthSamples * channels], channelCount = channels, rate = frequency };
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }
        public bool GetData(float[] target, int offsetSamples)
        {
            int start = offsetSamples * channelCount;
            // This always returns true and copies only up to the clip's end, leaving the rest of
            // the target as it was, whereas Unity's GetData wraps round to the clip's start.
            Array.Copy(data, start, target, 0, Math.Max(0, Math.Min(target.Length, data.Length - start)));
            return true;
        }
        public bool SetData(float[] source, int offsetSamples)
        {
            int start = offsetSamples * channelCount;
            // Likewise, this stops at the clip's end, whereas Unity's SetData wraps round to the
            // start.
            Array.Copy(source, 0, data, start, Math.Max(0, Math.Min(source.Length, data.Length - start)));
            return true;
        }
        /// <summary>A blank sound named in prefab data: a tenth of a second of silence.</summary>
        internal static AudioClip Placeholder(string name) { return Create(name, 1600, 1, 16000, false); }
    }

    /// <summary>PCM WAV (8/16/32-bit integer, 32-bit float) to an AudioClip.</summary>
    internal static class Wav
    {
        internal static AudioClip Decode(byte[] b)
        {
            if (b.Length < 12 || b[0] != 'R' || b[1] != 'I' || b[2] != 'F' || b[3] != 'F' || b[8] != 'W')
                throw new InvalidDataException("not a WAV file");
            int channels = 1, rate = 16000, bits = 16, format = 1;
            for (int i = 12; i + 8 <= b.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, i + 8); channels = BitConverter.ToInt16(b, i + 10);
                    rate = BitConverter.ToInt32(b, i + 12); bits = BitConverter.ToInt16(b, i + 22);
                }
                else if (id == "data")
                {
                    size = Math.Min(size, b.Length - i - 8);
                    int n = size / (bits / 8);
                    var samples = new float[n - n % channels];
                    for (int k = 0; k < samples.Length; k++)
                    {
                        int p = i + 8 + k * bits / 8;
                        samples[k] = bits == 8 ? (b[p] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(b, p) / 32768f
                            : format == 3 ? BitConverter.ToSingle(b, p) : BitConverter.ToInt32(b, p) / 2147483648f;
                    }
                    var clip = AudioClip.Create("", samples.Length / channels, channels, rate, false);
                    clip.data = samples;
                    return clip;
                }
                i += 8 + size + (size & 1);
            }
            throw new InvalidDataException("WAV without data");
        }
    }

    /// <summary>Plays silently: time and isPlaying follow the game's unscaled time.</summary>
    public sealed class AudioSource : Behaviour
    {
        float startedAt, offset;
        bool playing;
        AudioClip current;
        public AudioClip clip { get { return current; } set { current = value; playing = false; offset = 0; } }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }

        float Elapsed { get { return offset + (playing ? Engine.unscaledTime - startedAt : 0); } }
        public bool isPlaying { get { return playing && current != null && (loop || Elapsed < current.length); } }
        public float time
        {
            get
            {
                if (current == null || current.length <= 0) return 0;
                float t = Elapsed;
                return loop ? t % current.length : Math.Min(t, current.length);
            }
            set { offset = value; startedAt = Engine.unscaledTime; }
        }
        /// <summary>From the top, or from where it was paused or set.</summary>
        public void Play()
        {
            if (playing || (current != null && offset >= current.length)) offset = 0;
            startedAt = Engine.unscaledTime;
            playing = true;
        }
        public void Pause() { offset = time; playing = false; }
        public void Stop() { offset = 0; playing = false; }
    }

    /// <summary>One stand-in microphone recording silence; the write position follows unscaled time.</summary>
    public static class Microphone
    {
        static AudioClip recording;
        static float startedAt;
        public static string[] devices { get { return new[] { "Stand-in microphone" }; } }
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            startedAt = Engine.unscaledTime;
            return recording;
        }
        public static int GetPosition(string deviceName)
        {
            if (recording == null) return 0;
            // The position stays at the clip's end even when Start was called with loop set,
            // whereas Unity wraps back to the start. The device name is ignored here.
            return Math.Min(recording.samples, (int)((Engine.unscaledTime - startedAt) * recording.frequency));
        }
        public static void End(string deviceName) { recording = null; }
    }
}
