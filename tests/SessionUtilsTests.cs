/*
 * Checks that SessionUtils measures a script of start|stay|text lines and turns a number of
 * seconds into a spoken length.
 */
using Xunit;

public class SessionUtilsTests
{
    [Fact]
    public void ScriptLengthIsTheLastLinesEnd()
    {
        // The last line starts at 120 and stays 8, so the length is 128; lines ending in CRLF are
        // accepted too.
        Assert.Equal(128f, SessionUtils.MeasureTextScript("0|5|Relax\n10|5|Breathe\r\n120|8|Wake up"));
    }

    [Theory]
    [InlineData("")]
    [InlineData("10|5|one\n12|3|overlaps the line before")]
    [InlineData("1x|5|bad start")]
    [InlineData("1|-5|negative stay")]
    [InlineData("1|5|   ")]
    [InlineData("1|5|text|with a pipe")]
    public void BrokenScriptsMeasureMinusOne(string script)
    {
        Assert.Equal(-1f, SessionUtils.MeasureTextScript(script));
    }

    [Fact]
    public void LengthListsTheNonzeroUnits()
    {
        Assert.Equal("1 hour, 2 minutes, 5 seconds", SessionUtils.getLengthFormatted(3725));
        Assert.Equal("1 day, 1 second", SessionUtils.getLengthFormatted(86401));
        // Half a second has no nonzero whole unit, so the text is empty.
        Assert.Equal("", SessionUtils.getLengthFormatted(0.5f));
    }
}
