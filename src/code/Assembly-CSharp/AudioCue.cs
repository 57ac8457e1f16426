using System;
using UnityEngine;

/// <summary>
/// A sound cue asset (Resources/Audio/Cues/&lt;name&gt;): the clips it plays in turn (times in milliseconds),
/// how it loops and fades, and which volume channel it belongs to. AudioManager and MusicManager play it.
/// </summary>
public class AudioCue : ScriptableObject
{
  public enum CueType
  {
    SoundEffect = 0,
    UI = 1,
    Music = 2,
    PitchEffect = 3,
    Effect = SoundEffect, // the sound-mute flag's channel (SaveUtils.SetSoundMuted)
  }

  [Serializable]
  public class AudioCueClipDesc
  {
    public string mClipName;
    public int mStart;
    public int mEnd;
    public float mVolume = 1f;
  }

  public string Name;
  public AudioCue.CueType mType;
  public AudioCue.AudioCueClipDesc[] mClipDescs;
  public int mStartClip = -1;
  public int mEndClip = -1;
  public int mLoops;
  public int mCrossFade;
  public int mStartFade;
  public int mEndFade;
  public float m3DEffect;
  public float m3DFalloffDist = 500f;
  [NonSerialized]
  public AudioClip[] Clips;
}
