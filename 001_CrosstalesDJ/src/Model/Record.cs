/*
 * Builds a record either from an AudioClip, copying its name and audio properties, or from a path
 * or URL string. For a string, it works out a local path and a URL, then takes the name and format
 * from the file extension. The file size and the tag (duration, channels, sample rate) are read in
 * the constructor when asked for; otherwise the size is read on the first FileSize access and the
 * tag is not read. The playlist-entry constructors first run the string constructor, then apply
 * the entry's title and length. Equality and hashing use the file path, or the clip when there is
 * no path.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Crosstales.DJ.Model.Enum;
using UnityEngine;

namespace Crosstales.DJ.Model
{
   /// <summary>Model for a record: an audio file (local path or URL) or an AudioClip.</summary>
   [Serializable]
   public class Record
   {
      #region Variables

      [SerializeField] private string filePath;
      [SerializeField] private string url;
      [SerializeField] private string name;
      [SerializeField] private AudioClip clip;
      [SerializeField] private AudioFormat format = AudioFormat.UNKNOWN;
      [SerializeField] private float duration;
      [SerializeField] private int channels;
      [SerializeField] private int sampleRate;

      private long fileSize;

      #endregion


      #region Constructors

      /// <summary>Constructor for a record with an AudioClip.</summary>
      public Record(AudioClip clip)
      {
         this.clip = clip;

         if (clip != null)
         {
            name = clip.name;
            duration = clip.length;
            channels = clip.channels;
            sampleRate = clip.frequency;
         }
      }

      /// <summary>Constructor for a record from a local path, a file-URL or a http(s)-URL.</summary>
      /// <param name="urlOrPath">Path or URL of the audio file</param>
      /// <param name="loadTag">Read duration, channels and sample rate from the file now (local files only)</param>
      /// <param name="readFileSize">Read the file size now; otherwise it is read when first asked for</param>
      public Record(string urlOrPath, bool loadTag = false, bool readFileSize = false)
      {
         // A null or blank input becomes empty and matches no branch below, so filePath and url
         // stay null, the name is empty and the format is UNKNOWN.
         string path = urlOrPath?.Trim() ?? string.Empty;

         if (isWebURL(path))
         {
            filePath = url = path;
            // The name and format come from the URL's path part, so a query string such as '?x=1'
            // after 'song.mp3' doesn't hide the extension.
            path = new Uri(path).AbsolutePath;
         }
         else if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
         {
            url = path;
            // LocalPath turns the file URL into a decoded local path, while url keeps the string
            // as given.
            path = filePath = new Uri(path).LocalPath;
         }
         else if (path.Length > 0)
         {
            // A relative path is resolved against the current directory, and url is built from
            // that full path.
            filePath = Path.GetFullPath(path);
            url = new Uri(filePath).AbsoluteUri;
         }

         name = Path.GetFileNameWithoutExtension(path);
         format = formatFromExtension(Path.GetExtension(path));

         // Both readers catch their own exceptions, so a missing or unreadable file doesn't stop
         // construction.
         if (readFileSize)
            readSize();

         if (loadTag)
            readTag();
      }

      /// <summary>Constructor for a record from a M3U entry.</summary>
      public Record(M3UEntry entry, bool loadTag, bool readFileSize) : this(entry.FilePath, loadTag, readFileSize)
      {
         // This runs after the chained constructor, so a duration already read from the tag takes
         // priority over the playlist length.
         fromEntry(entry.Title, entry.Length);
      }

      /// <summary>Constructor for a record from a PLS entry.</summary>
      public Record(PLSEntry entry, bool loadTag, bool readFileSize) : this(entry.FilePath, loadTag, readFileSize)
      {
         fromEntry(entry.Title, entry.Length);
      }

      #endregion


      #region Properties

      /// <summary>AudioClip of the record.</summary>
      public AudioClip Clip => clip;

      /// <summary>Full local path of the file, or the URL for web files.</summary>
      public string FilePath => filePath;

      /// <summary>URL of the file (file:// for local files).</summary>
      public string Url => url;

      /// <summary>Name of the record.</summary>
      public string Name => name;

      /// <summary>Audio format of the record (from the extension).</summary>
      public AudioFormat Format => format;

      /// <summary>Duration of the record in seconds.</summary>
      public float Duration
      {
         get => duration;
         set => duration = value;
      }

      /// <summary>Number of channels of the record.</summary>
      public int Channels
      {
         get => channels;
         set => channels = value;
      }

      /// <summary>Sample rate of the record.</summary>
      public int SampleRate
      {
         get => sampleRate;
         set => sampleRate = value;
      }

      /// <summary>Size of the file in bytes (0 if unknown).</summary>
      public long FileSize
      {
         get
         {
            // isFileSizeLoaded is set even when reading fails, so a failed read isn't retried and
            // FileSize stays 0.
            if (!isFileSizeLoaded)
               readSize();

            return fileSize;
         }
      }

      /// <summary>Is the file size read?</summary>
      public bool isFileSizeLoaded { get; private set; }

      /// <summary>Are duration, channels and sample rate read from the file?</summary>
      public bool isTagLoaded { get; private set; }

      #endregion


      #region Private methods

      private static bool isWebURL(string path)
      {
         return path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
      }

      private static AudioFormat formatFromExtension(string extension)
      {
         // The leading dot is trimmed and case is ignored, so ".MP3" gives MP3; both "aif" and
         // "aiff" give AIFF; an empty extension gives UNKNOWN.
         switch (extension.TrimStart('.').ToLowerInvariant())
         {
            case "mp3":
               return AudioFormat.MP3;
            case "ogg":
               return AudioFormat.OGG;
            case "wav":
               return AudioFormat.WAV;
            case "aif":
            case "aiff":
               return AudioFormat.AIFF;
            case "xm":
               return AudioFormat.XM;
            case "it":
               return AudioFormat.IT;
            case "mod":
               return AudioFormat.MOD;
            case "s3m":
               return AudioFormat.S3M;
            default:
               return AudioFormat.UNKNOWN;
         }
      }

      private void fromEntry(string title, int length)
      {
         if (!string.IsNullOrEmpty(title))
            name = title;

         // A length of zero or less is ignored, so an unknown entry length never overwrites the
         // duration.
         if (duration <= 0f && length > 0)
            duration = length;
      }

      private void readSize()
      {
         try
         {
            // A web file is sized with a HEAD request; when the response reports no length (-1),
            // it is clamped to 0.
            if (isWebURL(url))
            {
               WebRequest request = WebRequest.Create(url);
               request.Method = "HEAD";

               using (WebResponse response = request.GetResponse())
                  fileSize = Math.Max(0, response.ContentLength);
            }
            else if (File.Exists(filePath))
            {
               fileSize = new FileInfo(filePath).Length;
            }
         }
         catch (Exception ex)
         {
            Debug.LogWarning($"Could not read the size of {this}: {ex.Message}");
         }

         isFileSizeLoaded = true;
      }

      private void readTag()
      {
         // url is null for empty input; web records are skipped because the tag is only read from
         // local files.
         if (url == null || isWebURL(url))
            return;

         try
         {
            switch (format)
            {
               case AudioFormat.MP3:
                  using (NLayer.MpegFile mp3 = new NLayer.MpegFile(filePath))
                  {
                     sampleRate = mp3.SampleRate;
                     channels = mp3.Channels;
                     duration = (float)mp3.Duration.TotalSeconds;
                  }

                  break;
               case AudioFormat.OGG:
                  using (NVorbis.VorbisReader ogg = new NVorbis.VorbisReader(filePath))
                  {
                     sampleRate = ogg.SampleRate;
                     channels = ogg.Channels;
                     duration = (float)ogg.TotalTime.TotalSeconds;
                  }

                  break;
               case AudioFormat.WAV:
                  readWavHeader();
                  break;
               default:
                  return;
            }

            // Only reached after an MP3, OGG or WAV read succeeds; other formats return earlier
            // and leave isTagLoaded false.
            isTagLoaded = true;
         }
         catch (Exception ex)
         {
            Debug.LogWarning($"Could not read the tag of {this}: {ex.Message}");
         }
      }

      /// <summary>Reads channels, sample rate and duration from the chunks of a WAV file.</summary>
      private void readWavHeader()
      {
         using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
         {
            // A RIFF file starts with the ID "RIFF", a 4-byte size and the form type "WAVE"; any
            // other start is rejected.
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF" || reader.ReadInt32() < 0 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
               throw new InvalidDataException("Not a WAV file");

            int byteRate = 0;

            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
               string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
               int size = reader.ReadInt32();
               // Chunks are padded to an even size, so a chunk of size 17 is followed by the next
               // chunk 18 bytes later.
               long next = reader.BaseStream.Position + size + (size & 1);

               if (chunk == "fmt ")
               {
                  // Skips the 2-byte format code; the fmt fields after byte rate are skipped by
                  // the jump to 'next' below.
                  reader.ReadInt16();
                  channels = reader.ReadInt16();
                  sampleRate = reader.ReadInt32();
                  byteRate = reader.ReadInt32();
               }
               else if (chunk == "data" && byteRate > 0)
               {
                  // Duration is data bytes divided by bytes per second, with the size capped at
                  // the bytes actually left in a truncated file. For example, 1,764,000 bytes at
                  // 176,400 bytes/s gives 10 s. A data chunk that comes before fmt is skipped,
                  // because byteRate is still 0.
                  duration = Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position) / (float)byteRate;
                  return;
               }

               reader.BaseStream.Position = next;
            }

            // Reached when the chunks run out before a data chunk is found after fmt.
            throw new InvalidDataException("No audio data in the WAV file");
         }
      }

      #endregion


      #region Overridden methods

      public override bool Equals(object obj)
      {
         if (!(obj is Record other))
            return false;

         // Records with a path are equal when their paths match exactly, with case counted.
         // Records without a path are equal only when they hold the same clip, so two records with
         // no path and no clip are equal.
         return string.IsNullOrEmpty(filePath) ? other.clip == clip && string.IsNullOrEmpty(other.filePath) : filePath == other.filePath;
      }

      public override int GetHashCode()
      {
         // This matches Equals: the hash uses the path when there is one, otherwise the clip.
         return filePath?.GetHashCode() ?? clip?.GetHashCode() ?? 0;
      }

      public override string ToString()
      {
         StringBuilder result = new StringBuilder();
         result.Append(GetType().Name);
         result.Append(Crosstales.Common.Util.BaseConstants.TEXT_TOSTRING_START);
         result.Append($"Name='{name}', FilePath='{filePath}', Format='{format}', Duration='{duration}");
         // This quote closes the Duration value, which the line above leaves open.
         result.Append(Crosstales.Common.Util.BaseConstants.TEXT_TOSTRING_DELIMITER_END);
         result.Append(Crosstales.Common.Util.BaseConstants.TEXT_TOSTRING_END);

         return result.ToString();
      }

      #endregion
   }
}
