// The `hub` scene: the VR app's start.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static void Hub()
    {
        Add<GeneralManager>(Node("GeneralManager"));
        GameObject canvas = Node("Canvas");
        GameObject mainMenu = Node("MainMenuRoot", canvas);
        Set(Add<MainAppTitleBuilder>(mainMenu), "targetLabel", Label("Title", mainMenu));
        Add<VersionInfo>(Label("Version", mainMenu).gameObject);
        GameObject legal = Node("LegalMenuRoot", canvas);
        Set(Add<ImpressManager>(legal), "targetText", Label("LegalText", legal));
    }
}
