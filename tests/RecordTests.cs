/*
 * Checks what a Record takes from the string it is built from: format from the extension, a file
 * path and name decoded from a file URL, and a URL encoded from a plain path. It also checks that
 * reading the tag in the constructor fills duration, sample rate and channels from a real file,
 * and leaves the record unloaded with zero duration for a broken one.
 */
using System.IO;
using Crosstales.DJ.Model;
using Crosstales.DJ.Model.Enum;
using Xunit;
using Record = Crosstales.DJ.Model.Record;

public class RecordTests
{
    [Fact]
    public void FormatComesFromTheExtensionAndTheUrlFromThePath()
    {
        // The upper-case extension still maps to MP3, so matching ignores case.
        Assert.Equal(AudioFormat.MP3, new Record("/m/a.MP3").Format);
        Assert.Equal(AudioFormat.AIFF, new Record("/m/a.aif").Format);
        // The query string is dropped before the extension is read.
        Assert.Equal(AudioFormat.OGG, new Record("http://localhost/a.ogg?id=1").Format);
        Assert.Equal(AudioFormat.UNKNOWN, new Record("/m/a.txt").Format);
        // %20 decodes to a space in FilePath, and Name is the file name without extension; the
        // line below encodes the space back into the URL.
        var record = new Record("file:///m/a%20b.wav");
        Assert.Equal("/m/a b.wav", record.FilePath);
        Assert.Equal("a b", record.Name);
        Assert.Equal("file:///m/a%20b.wav", new Record("/m/a b.wav").Url);
    }

    // the session maker reads the duration right after making the record
    [Theory]
    [InlineData("tone.mp3", 1.045f)]
    [InlineData("tone.ogg", 1f)]
    [InlineData("tone.wav", 1f)]
    public void LoadTagReadsTheDurationFromTheFile(string file, float duration)
    {
        // Built with the first flag true, the record reads its tag during construction; the mp3
        // lasts 1.045 s against 1 s for the others, compared to three decimal places.
        var record = new Record(Path.Combine(Dj.Music(file), file), true, false);
        Assert.True(record.isTagLoaded);
        Assert.Equal(duration, record.Duration, 3);
        Assert.Equal(44100, record.SampleRate);
        Assert.Equal(1, record.Channels);
    }

    [Fact]
    public void LoadTagOfABrokenFileLoadsNothing()
    {
        string file = Path.Combine(Dj.Music(), "broken.wav");
        // A WAV holding only the four bytes "RIFF" cannot be read, so no tag loads and Duration
        // stays 0.
        File.WriteAllText(file, "RIFF");
        var record = new Record(file, true, false);
        Assert.False(record.isTagLoaded);
        Assert.Equal(0f, record.Duration);
    }
}
