using TMPro;
using Xunit;

public class HubTests
{
    [Fact]
    public void HubShowsTitleVersionAndLegalText()
    {
        Play.Start("hub");
        Play.Wait(0.5f);
        Assert.Equal("Torrador (v1.0)", Play.Find<TextMeshProUGUI>("Canvas/MainMenuRoot/Title").text);
        Assert.Equal("version: 1.0 (1)", Play.Find<TextMeshProUGUI>("Canvas/MainMenuRoot/Version").text);
        Assert.Contains("Legal notice", Play.Find<TextMeshProUGUI>("Canvas/LegalMenuRoot/LegalText").text);
    }
}
