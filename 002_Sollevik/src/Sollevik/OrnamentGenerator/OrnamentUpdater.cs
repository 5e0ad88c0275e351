using UnityEngine;

namespace Sollevik.OrnamentGenerator
{
    ///<summary>
    ///OrnamentUpdater freezes a OrnamentGenerator and triggers an update at fixed framesteps
    ///</summary>
    public class OrnamentUpdater : MonoBehaviour
    {
        /// <summary>
        /// Assigned Ornament Generator. If not assigned this script does nothing.
        /// </summary>
        public OrnamentCrystal ornament;

        /// <summary>
        /// Number of fixed frames between updates. 0 or 1 updates the ornament every fixed frame
        /// </summary>
        [Range(0, 20)]
        public int FrameSkip;
        /// <summary>
        /// Countdown of fixed ticks. FrameSkip 2 updates every second tick.
        /// </summary>
        private int frame = 0;


        private void OnDrawGizmosSelected()
        {
            // Auto-assignment happens only while the object is selected in the editor.
            if (!ornament)
                ornament = this.GetComponent<Sollevik.OrnamentGenerator.OrnamentCrystal>();

        }

        private void FixedUpdate()
        {

            if (!ornament)
                return;


            frame--;
            if (frame <= 0)
            {
                // DoUpdate skips generation whenever GenerationNotSafety warns, regardless of
                // ignoreWarnings.
                ornament.DoUpdate();
                frame = FrameSkip;
            }
        }
    }
}
