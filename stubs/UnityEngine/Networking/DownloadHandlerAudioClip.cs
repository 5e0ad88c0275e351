// Stand-in for UnityEngine.Networking.DownloadHandlerAudioClip: decodes the downloaded bytes into an
// AudioClip. Only PCM WAV (8, 16, 24 or 32 bit integer, 32 bit float) is decoded here; any other
// format fails the request with an error, as a missing decoder would.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        readonly AudioType type;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            uri = url;
            type = audioType;
        }

        public AudioClip audioClip { get; private set; }

        /// <summary>
        /// A request whose download handler is missing or of another type gives null here, whereas
        /// Unity throws an InvalidOperationException.
        /// </summary>
        public static AudioClip GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            if (type != AudioType.WAV) throw new NotSupportedException("No decoder for audio type " + type + ": " + uri);
            audioClip = DecodeWav(bytes, Path.GetFileNameWithoutExtension(uri));
        }

        static AudioClip DecodeWav(byte[] bytes, string name)
        {
            var r = new BinaryReader(new MemoryStream(bytes));
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE") throw new InvalidDataException("Not a WAV file: " + name);
            r.BaseStream.Position = 12;
            int format = 0, channels = 0, rate = 0, bits = 0;
            while (r.BaseStream.Position + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                int size = r.ReadInt32();
                long next = r.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = r.ReadInt16();
                    channels = r.ReadInt16();
                    rate = r.ReadInt32();
                    r.ReadBytes(6);
                    bits = r.ReadInt16();
                    if (format == -2 && size >= 40) // WAVE_FORMAT_EXTENSIBLE: the sub-format's first two bytes
                    {
                        r.ReadBytes(8);
                        format = r.ReadInt16();
                    }
                }
                else if (id == "data")
                {
                    if (!(format == 1 && bits % 8 == 0 && bits <= 32 || format == 3 && bits == 32) || channels <= 0) throw new InvalidDataException("Not a PCM WAV file: " + name);
                    int width = bits / 8;
                    int frames = Math.Min(size, bytes.Length - (int)r.BaseStream.Position) / (width * channels);
                    var pcm = new float[frames * channels];
                    for (int i = 0; i < pcm.Length; i++)
                    {
                        if (format == 3) pcm[i] = r.ReadSingle();
                        else if (width == 1) pcm[i] = (r.ReadByte() - 128) / 128f;
                        else
                        {
                            int v = 0;
                            for (int b = 0; b < width; b++) v |= r.ReadByte() << (8 * b + 32 - bits);
                            pcm[i] = v / 2147483648f;
                        }
                    }
                    AudioClip clip = AudioClip.Create(name, frames, channels, rate, false);
                    clip.SetData(pcm, 0);
                    return clip;
                }
                r.BaseStream.Position = next;
            }
            throw new InvalidDataException("No audio data in the WAV file: " + name);
        }
    }
}
