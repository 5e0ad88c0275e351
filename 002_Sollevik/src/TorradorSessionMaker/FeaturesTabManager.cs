using UnityEngine;

namespace TorradorSessionMaker {
    /// <summary>
    /// The feature tabs of the main window: SetTab shows the content of one tab and hides the others.
    /// The tab buttons sit on this object; the contents sit beside it.
    /// </summary>
    public class FeaturesTabManager : MonoBehaviour {
        public enum FeatureTab { GENERAL, AUDIO, SUBLIMINALS, PICTURES, SCRIPT, MINDSYNC, EFFECT }

        // The content roots, in the order of FeatureTab.
        [SerializeField]
        private GameObject[] tabRoots;

        public void SetTab(FeatureTab tab) {
            for (int i = 0; i < tabRoots.Length; i++) {
                tabRoots[i].SetActive(i == (int)tab);
            }
        }
    }
}
