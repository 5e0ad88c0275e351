/*
 * Drives a timed brainwave-entrainment session by tweening a beat frequency, a carrier base
 * frequency and an intensity through a list of stages, and pushing those values every frame to an
 * audio emitter and a strobe blinker. A session begins in StartNow, which builds a default
 * four-stage list from the inspector parameters if none was supplied. It then starts stage 0. Each
 * stage is a chain of DOTween callbacks. StartStage ramps to the stage target,
 * OnReachedTargetFrequency and OnOscillationPeak swing around that target while time remains, and
 * OnStageCompleted moves to the next stage. Callers configure flags and parameters through the
 * Init methods or SetSessionTime before StartNow.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

/// <summary>
/// One step of a session. A negative LengthInSeconds makes the stage run forever, and only an
/// oscillationTime above zero enables swinging around TargetFrequency.
/// </summary>
[System.Serializable]
public class BrainSyncSequenceStage
{
    public float Intensity;
    public float TargetFrequency;
    public float LengthInSeconds;
    public float TimeToReachTarget;
    public float oscillationTime;
    public float oscillationRange;
    public float BaseFrequency = -1f;
}

public class BrainSyncDown : MonoBehaviour
{
    public bool doAutostartDemo = false; //Triggers demo from start
    public float StartingFrequency = 30f; //Starting Frequency in Hertz
    public float TargetFrequency = 4f; //Target Frequency in Hertz
    public float TargetIntensity = 1f; //Target Intensity from 0 to 1
    public float TimeToReachTarget = 600f; //Total Time to bring Frequency and Intensity down to their target
    public float oscillationTime = 30f; //Time for Oscillation between TargetFrequency +- oscillationRange/2
    public float oscillationRange = 6f; //Range for oscillation
    public float WakeUpTime = 30f; //Fixed Time in the end to gradually bring up the frequency and intensity to normalize

    [SerializeField]
    Sinus binauralEmitter;
    [SerializeField]
    BlinkManager blinker;

    /// <summary>
    /// Stays -1 unless SetSessionTime is called, and a negative value makes the generated default
    /// sequence end in an endless trance stage.
    /// </summary>
    private float sessionTime = -1;

    /// <summary>
    /// A negative value means "take the emitter's base frequency" in Start.
    /// </summary>
    [SerializeField]
    private float BaseFrequency = -1f;

    double currentFrequency = 0f;
    double currentBaseFrequency = 0f;
    /// <summary>
    /// Holds the total duration of tweens scheduled so far in the current stage, not measured clock
    /// time. StartStage resets it, and each scheduling step adds its tween duration before the
    /// tween runs.
    /// </summary>
    float timer = 0f;

    [SerializeField]
    bool useBinauralBeats = false;
    [SerializeField]
    bool useSlowStrobe = false;
    [SerializeField]
    bool useIsochronicMode = false;

    bool hasStarted = false;
    float isochronicTimer = 0f;

    [SerializeField]
    List<BrainSyncSequenceStage> BrainSyncSequence;
    int currentSequenceStageIndex = 0;


    float currentIntensity = 0f;
    float customLength = 0f;

    private void Start()
    {
        //autostart demo sets everything
        useSlowStrobe = useSlowStrobe || doAutostartDemo;
        // Demo mode forces both outputs on, on top of whatever the inspector flags say.
        useBinauralBeats = useBinauralBeats || doAutostartDemo;

        //auto set baseFrequency of binaural emitter
        if (BaseFrequency < 0f && binauralEmitter != null)
        {
            BaseFrequency = (float) binauralEmitter.BaseFrequency;
        }


        if (doAutostartDemo)
        {
            StartNow();
        }
        else
        {
            // When not in demo mode nothing starts here; a session waits for an explicit StartNow
            // call.
            OnWakeUpComplete();
        }
    }

    /// <summary>
    /// Builds stages from the inspector fields. Stage 1 is a 1 s hold at StartingFrequency, stage 2
    /// is the descent and trance, and stage 3 returns to StartingFrequency over WakeUpTime. Stage 4
    /// is a 1 s fade of intensity to 0.
    /// </summary>
    private void CreateSequenceFromLegacyParameters() {
        float wakeUpTime1 = 1f;
        float wakeUpTime2 = 1f;
        BrainSyncSequenceStage stage1 = new BrainSyncSequenceStage();
        stage1.oscillationTime = -1f;
        stage1.Intensity = TargetIntensity;
        stage1.LengthInSeconds = wakeUpTime1;
        stage1.TargetFrequency = StartingFrequency;
        stage1.TimeToReachTarget = 0.1f;
        stage1.BaseFrequency = BaseFrequency;
        BrainSyncSequenceStage stage2 = new BrainSyncSequenceStage();
        stage2.oscillationTime = oscillationTime;
        stage2.Intensity = TargetIntensity;
        // Stage 2 gets whatever remains of the session after the other three. For example,
        // sessionTime 1200 with WakeUpTime 30 gives 1200 - (1 + 30 + 1) = 1168 s. With sessionTime
        // -1 the result is negative, so the stage never ends.
        stage2.LengthInSeconds = (sessionTime - (wakeUpTime1 + WakeUpTime + wakeUpTime2));
        stage2.TargetFrequency = TargetFrequency;
        stage2.oscillationRange = oscillationRange;
        stage2.TimeToReachTarget = this.TimeToReachTarget;
        stage2.BaseFrequency = BaseFrequency;
        BrainSyncSequenceStage stage3 = new BrainSyncSequenceStage();
        stage3.oscillationTime = -1f;
        stage3.Intensity = TargetIntensity;
        stage3.LengthInSeconds = WakeUpTime;
        stage3.TargetFrequency = StartingFrequency;
        stage3.TimeToReachTarget = this.WakeUpTime;
        stage3.BaseFrequency = BaseFrequency;
        BrainSyncSequenceStage stage4 = new BrainSyncSequenceStage();
        stage4.oscillationTime = -1;
        stage4.Intensity = 0f;
        stage4.LengthInSeconds = wakeUpTime2;
        stage4.TargetFrequency = StartingFrequency;
        stage4.TimeToReachTarget = this.WakeUpTime;
        stage4.BaseFrequency = BaseFrequency;

        // A negative session time stops after stage 2, because that stage is endless and later
        // stages could never be reached.
        bool apocalypseMode = sessionTime < 0f;

        this.BrainSyncSequence = new List<BrainSyncSequenceStage>();
        this.BrainSyncSequence.Add(stage1);
        this.BrainSyncSequence.Add(stage2);

        if (apocalypseMode)
        {
            return;
        }

        this.BrainSyncSequence.Add(stage3);
        this.BrainSyncSequence.Add(stage4);
    }

    /**
     * Starts the BrainSyncSession from Starting Frequency and moves down to Target Frequency and Target Intensity
     * Will gradually bring up the activity once WakeUpTime is reached.
     */
    public void StartNow()
    {
        //init
        binauralEmitter.gameObject.SetActive(useBinauralBeats || useIsochronicMode);
        binauralEmitter.useBinaureals = useBinauralBeats;
        binauralEmitter.useIsochronics = useIsochronicMode;
        blinker.gameObject.SetActive(useSlowStrobe);
        blinker.SetTurnedOn(useSlowStrobe);
        // A sequence assigned by InitFromMindMassage or in the inspector takes precedence; the
        // legacy parameters are used only when the list is empty.
        if (this.BrainSyncSequence == null || this.BrainSyncSequence.Count == 0)
        {
            this.CreateSequenceFromLegacyParameters();
        }
        this.currentSequenceStageIndex = 0;

        // Frequency starts already at stage 0's target, so the first tween holds it steady, while
        // intensity starts at 0 and fades in.
        currentFrequency = BrainSyncSequence[0].TargetFrequency;
        currentBaseFrequency = BrainSyncSequence[0].BaseFrequency;
        currentIntensity = 0f;
        this.StartStage(0);
        
        hasStarted = true;
    }

    private void StartStage(int i) {
        this.currentSequenceStageIndex = i;
        BrainSyncSequenceStage currentSequenceStage = this.BrainSyncSequence [this.currentSequenceStageIndex];

        //restart timer
        timer = 0f;

        //init tweens
        DOTween.Init();
        // The three tweens share the stage's TimeToReachTarget. Only the frequency tween's
        // completion advances the stage logic.
        DOTween.To(() => currentIntensity, x => currentIntensity = x, currentSequenceStage.Intensity, currentSequenceStage.TimeToReachTarget);
        DOTween.To(() => currentBaseFrequency, x => currentBaseFrequency = x, currentSequenceStage.BaseFrequency, currentSequenceStage.TimeToReachTarget);

        DOTween.To(() => currentFrequency, x => currentFrequency = x, currentSequenceStage.TargetFrequency, currentSequenceStage.TimeToReachTarget).OnComplete(OnReachedTargetFrequency);

        // Counts the ramp as used stage time. For example, with stage 1 at 0.1 s and a 1 s length,
        // 0.9 s remain for the hold that follows.
        timer += currentSequenceStage.TimeToReachTarget;
    }

    private void OnReachedTargetFrequency() {
        //get current settings
        BrainSyncSequenceStage currentSequenceStage = this.BrainSyncSequence [this.currentSequenceStageIndex];

        //check whether infinite end (= negative session time)
        bool infiniteEndMode = currentSequenceStage.LengthInSeconds < 0;
        //check whether we want to oscillate in this phase
        bool shouldOscillate = currentSequenceStage.oscillationTime > 0;

        //if we dont want to oscillate in this phase and are in infinite mode, we stop here
        if (infiniteEndMode && !shouldOscillate)
        {
            return;
        }

        // Starts an oscillation only if a full oscillationTime still fits before the stage ends.
        // With target 4 and range 6, the first half-swing goes down to 1 over oscillationTime/2.
        if (infiniteEndMode || (shouldOscillate && timer < currentSequenceStage.LengthInSeconds - currentSequenceStage.oscillationTime)) //if we have enough time for another oscillation
        {
            //go lower to simulate oscillation
            float newFrequency = currentSequenceStage.TargetFrequency - currentSequenceStage.oscillationRange / 2f;

            timer += currentSequenceStage.oscillationTime / 2f;
            DOTween.To(() => currentFrequency, x => currentFrequency = x, newFrequency, currentSequenceStage.oscillationTime / 2f)
                .OnComplete(OnOscillationPeak);
        }
        else //try to go back to the target frequency, then move forward in the sequence
        {
            //go back to await the end gracefully and start gradually waking up
            float newFrequency = currentSequenceStage.TargetFrequency;

            // Spends the stage's leftover time holding at the target. If earlier tweens already
            // overran the length, the stage completes at once.
            float remainingTime = currentSequenceStage.LengthInSeconds - timer;
            if (remainingTime > 0f)
            {
                timer += remainingTime;
                DOTween.To(() => currentFrequency, x => currentFrequency = x, newFrequency, remainingTime)
                .OnComplete(OnStageCompleted);
            }
            else
            {
                this.OnStageCompleted();
            }
        }
    }

    /// <summary>
    /// Runs at each extreme of a swing and alternates between target minus range/2 and target plus
    /// range/2. With target 4 and range 6, it swings between 1 and 7.
    /// </summary>
    private void OnOscillationPeak()
    {
        //get current settings
        BrainSyncSequenceStage currentSequenceStage = this.BrainSyncSequence [this.currentSequenceStageIndex];

        //if we are not in the infinite phase and we have enough time left, keep oscillating
        if (currentSequenceStage.LengthInSeconds < 0 || timer < currentSequenceStage.LengthInSeconds - 1.5f * currentSequenceStage.oscillationTime) //if we have enough time for another oscillation
        {
            float newFrequency = 0;
            // The side of the target the frequency is on picks the opposite extreme for the next
            // full-length swing.
            if(currentFrequency > currentSequenceStage.TargetFrequency)
                newFrequency = currentSequenceStage.TargetFrequency - currentSequenceStage.oscillationRange / 2f;
            else
                newFrequency = currentSequenceStage.TargetFrequency + currentSequenceStage.oscillationRange / 2f;

            timer += currentSequenceStage.oscillationTime;
            DOTween.To(() => currentFrequency, x => currentFrequency = x, newFrequency, currentSequenceStage.oscillationTime)
                .OnComplete(OnOscillationPeak);
        }
        else //return to main line of vibe
        {
            float newFrequency = currentSequenceStage.TargetFrequency;

            timer += currentSequenceStage.oscillationTime / 2f;
            // Returning to the target re-enters OnReachedTargetFrequency, which then either starts
            // another oscillation or finishes the stage with the remaining time.
            DOTween.To(() => currentFrequency, x => currentFrequency = x, newFrequency, currentSequenceStage.oscillationTime / 2f)
                    .OnComplete(OnReachedTargetFrequency);
        }
    }

    private void OnStageCompleted() {
        this.currentSequenceStageIndex++;
        // After the last stage nothing more is scheduled, and Update keeps pushing the final
        // tweened values.
        if (this.currentSequenceStageIndex < this.BrainSyncSequence.Count)
        {
            this.StartStage(this.currentSequenceStageIndex);
        }
    }

    private void OnWakeUpComplete() {
    }

    /// <summary>
    /// Reads the tweened fields each frame and never advances the sequence itself. All timing lives
    /// in the tween callbacks.
    /// </summary>
    private void Update()
    {
        if (hasStarted)
        {
            binauralEmitter.BinauralFrequency = currentFrequency;
            binauralEmitter.Intensity = currentIntensity;
            binauralEmitter.BaseFrequency = currentBaseFrequency;

            //set visuals
            blinker.Frequency = currentFrequency * 2;
            blinker.Intensity = currentIntensity;
        }
    }

    /**
     * like start now, just bypasses the default sessionmanager behavior of loading the main menu.
     * Used for apocalypse mode.
     */
    public void HardcodedSessionStartNow() {
        OverrideFromSettings();
        binauralEmitter.gameObject.SetActive(useBinauralBeats);
        blinker.SetTurnedOn(useSlowStrobe);
        this.StartNow();
    }

    /// <summary>
    /// Copies file settings into the legacy parameter fields, so StartNow builds the default
    /// sequence from them unless a sequence is already set.
    /// </summary>
    public void InitFromFileSettings(Session.MindSyncSettings mindSyncSettings)
    {
        useBinauralBeats = mindSyncSettings.UseBinauralBeats;
        useSlowStrobe = mindSyncSettings.UseSlowStrobe;
        useIsochronicMode = mindSyncSettings.UseIsochronicTones;

        OverrideFromSettings();
        StartingFrequency = mindSyncSettings.WakeFrequency;
        TargetFrequency = mindSyncSettings.TranceFrequency;
        TimeToReachTarget = mindSyncSettings.BringDownTime;

        if (mindSyncSettings.ShouldOscillateInTrance)
        {
            oscillationRange = mindSyncSettings.OscillationFrequencyRange;
            // Oscillation time is clamped to at least 1 s.
            oscillationTime = Mathf.Max(1, mindSyncSettings.OscillationTime);
        }
        else
        {
            oscillationRange = 0;
            // A non-positive oscillationTime turns oscillation off for stage 2, because the stage
            // code only oscillates when it is above zero.
            oscillationTime = -60; //mark for infinity
        }
        WakeUpTime = mindSyncSettings.WakeUpTime;
        BaseFrequency = mindSyncSettings.BinauralBaseFrequency;

        binauralEmitter.BaseFrequency = mindSyncSettings.BinauralBaseFrequency;

        customLength = mindSyncSettings.CustomLength;
    }

    /// <summary>
    /// Player preferences can only switch outputs off, never on, and a missing preference counts as
    /// enabled (default 1). Isochronic tones follow the same sound preference as binaural beats.
    /// </summary>
    private void OverrideFromSettings()
    {
        useSlowStrobe = useSlowStrobe && PlayerPrefs.GetInt(SettingsUiManager.brainSyncVfxPrefString, 1) > 0;
        useBinauralBeats = useBinauralBeats && PlayerPrefs.GetInt(SettingsUiManager.brainSyncSfxPrefString, 1) > 0;
        useIsochronicMode = useIsochronicMode && PlayerPrefs.GetInt(SettingsUiManager.brainSyncSfxPrefString, 1) > 0;
    }

    public void SetSessionTime(float sessionTime) {
        this.sessionTime = sessionTime;
    }
    public float GetCustomLength() {
        // Lengths under 1 s fall back to 600 s.
        return customLength < 1f ? 600 : customLength;
    }

	public void InitFromMindMassage(MindMassage mindMassage)
	{
        // All outputs are requested, and the preference filter below then removes whichever ones
        // the player disabled.
        useBinauralBeats = true;
        useSlowStrobe = true;
        useIsochronicMode = true;

        OverrideFromSettings();
        this.BrainSyncSequence = mindMassage.GetSequence();
        this.customLength = mindMassage.GetLength();
	}
}
