/*
 * Plays sound cues through a pool of players kept in two linked lists, each player driving two
 * AudioSources that crossfade between a cue's clips. PlayCue resolves a cue, pops a player from
 * the inactive list or makes a new one, pushes it onto the active list and starts it. Update,
 * called each frame, advances every active player and moves finished ones back to the inactive
 * list. Cue assets and clips are loaded through Resources and cached by name. Initialize must run
 * before any cue is played, since it creates the caches, the parent object and the listener.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AudioManager
{
  private static AudioManager s_Instance;
  private const int k_CueLimit = 10;
  private const string kCueFolder = "";
  /// <summary>
  /// Head of a singly linked list, chained through PlayingCue.mNext, of players that have started
  /// and not yet been collected by Update; new players are pushed at the head.
  /// </summary>
  private AudioManager.PlayingCue mActiveCues;
  /// <summary>
  /// Free list of finished players for reuse; players are never destroyed here, so the pool grows
  /// to the largest number of cues playing at once.
  /// </summary>
  private AudioManager.PlayingCue mInactiveCues;
  private Dictionary<string, AudioCue> mCueCache;
  private Dictionary<string, AudioClip> mClipCache;
  /// <summary>
  /// Cues started since the last Update. PlayCue refuses any cue already in here, so a cue starts
  /// at most once per frame, and Update clears the list.
  /// </summary>
  private List<AudioCue> mUnique;
  private GameObject mAudioParentObject;
  private GameObject mAudioListener;
  /// <summary>
  /// Shared scratch buffer, also handed to players through GetAudioStringBuilder for log text; each
  /// use overwrites its contents.
  /// </summary>
  private StringBuilder mStringBuilder;
  private float mMusicVolume = 1f;
  private float mEffectVolume = 1f;
  private float mUIVolume = 1f;
  /// <summary>
  /// Global pitch, applied only to PitchEffect cues.
  /// </summary>
  private float mPitchEffect = 1f;
  /// <summary>
  /// Ids start at 1 and only increase, so they never equal PlayCue's rejection results 0 and -1.
  /// </summary>
  private int mNextId = 1;

  /// <summary>
  /// Created on first access; the instance still needs Initialize before use.
  /// </summary>
  public static AudioManager Instance
  {
    get
    {
      if (AudioManager.s_Instance == null)
        AudioManager.s_Instance = new AudioManager();
      return AudioManager.s_Instance;
    }
  }

  public bool Initialize()
  {
    this.mCueCache = new Dictionary<string, AudioCue>();
    this.mClipCache = new Dictionary<string, AudioClip>();
    this.mAudioParentObject = new GameObject("Audio");
    this.mAudioListener = new GameObject("AudioListenerObj");
    this.mAudioListener.AddComponent<AudioListener>();
    this.mUnique = new List<AudioCue>();
    this.mStringBuilder = new StringBuilder(1024);
    return true;
  }

  /// <summary>
  /// Walks the active list with playingCue trailing one node behind. A finished head is unlinked by
  /// advancing mActiveCues, and both cursors restart at the new head; a finished inner node is
  /// spliced out through its predecessor. Either way the node is pushed onto the inactive list, so
  /// a player is collected in the same call in which it finishes.
  /// </summary>
  public void Update(float dTime)
  {
    AudioManager.PlayingCue mActiveCue = this.mActiveCues;
    AudioManager.PlayingCue playingCue = this.mActiveCues;
    while (mActiveCue != null)
    {
      mActiveCue.Update(dTime);
      if (mActiveCue.mState == AudioManager.PlayingCueState.Finished)
      {
        if (playingCue == mActiveCue)
        {
          this.mActiveCues = mActiveCue.mNext;
          mActiveCue.mNext = this.mInactiveCues;
          this.mInactiveCues = mActiveCue;
          playingCue = mActiveCue = this.mActiveCues;
        }
        else
        {
          playingCue.mNext = mActiveCue.mNext;
          mActiveCue.mNext = this.mInactiveCues;
          this.mInactiveCues = mActiveCue;
          mActiveCue = playingCue.mNext;
        }
      }
      else
      {
        playingCue = mActiveCue;
        mActiveCue = mActiveCue.mNext;
      }
    }
    // Clearing here ends the once-per-frame guard that PlayCue checks.
    if (this.mUnique == null)
      return;
    this.mUnique.Clear();
  }

  /// <summary>
  /// Returns -1 when allowMultiple is false and a cue of that name is active; otherwise it returns
  /// the cue overload's result, where a name that loads no asset gives 0.
  /// </summary>
  public int PlayCue(string cueName, int delay = 0, bool allowMultiple = true)
  {
    if (!allowMultiple && this.IsCuePlaying(cueName))
      return -1;
    return this.PlayCue(this.GetCue(cueName), delay, null, allowMultiple);
  }

  public int PlayCue(string cueName, int delay, GameObject obj, bool allowMultiple = true)
  {
    if (!allowMultiple && this.IsCuePlaying(cueName))
      return -1;
    return this.PlayCue(this.GetCue(cueName), delay, obj, allowMultiple);
  }

  public int PlayCue(AudioCue cue, int delay, bool allowMultiple)
  {
    return this.PlayCue(cue, delay, null, allowMultiple);
  }

  /// <summary>
  /// Returns 0 for a null cue, for a cue that is already active when allowMultiple is false, or for
  /// a cue already started since the last Update. Otherwise the player is linked before Play runs,
  /// so a zero delay starts the first clip within this call. An invalid cue leaves the player with
  /// no cue, and the next Update collects it.
  /// </summary>
  public int PlayCue(AudioCue cue, int delay, GameObject obj, bool allowMultiple)
  {
    if (!(cue != null) || !allowMultiple && this.IsCuePlaying(cue) || this.mUnique.Contains(cue))
      return 0;
    AudioManager.PlayingCue playingCue = this.GetPlayingCue();
    playingCue.mNext = this.mActiveCues;
    this.mActiveCues = playingCue;
    playingCue.mId = this.mNextId++;
    playingCue.Play(cue, obj, delay);
    this.mUnique.Add(cue);
    return playingCue.mId;
  }

  /// <summary>
  /// Stops the first active player with this id; ids are unique, and an unknown or already
  /// collected id does nothing. A playing cue fades out instead of stopping at once.
  /// </summary>
  public void StopCue(int id)
  {
    for (AudioManager.PlayingCue playingCue = this.mActiveCues; playingCue != null; playingCue = playingCue.mNext)
    {
      if (playingCue.mId == id)
      {
        playingCue.Stop();
        break;
      }
    }
  }

  /// <summary>
  /// True while the player is still linked in the active list, which includes a player that
  /// finished since the last Update.
  /// </summary>
  public bool IsCuePlaying(int id)
  {
    for (AudioManager.PlayingCue playingCue = this.mActiveCues; playingCue != null; playingCue = playingCue.mNext)
    {
      if (playingCue.mId == id)
        return true;
    }
    return false;
  }

  public float GetVolume(AudioCue.CueType type)
  {
    if (type == AudioCue.CueType.SoundEffect)
      return this.mEffectVolume;
    if (type == AudioCue.CueType.UI)
      return this.mUIVolume;
    // Any other type, such as PitchEffect, plays at full category volume.
    return type == AudioCue.CueType.Music ? this.mMusicVolume : 1f;
  }

  public void SetVolume(AudioCue.CueType type, float value)
  {
    if (type == AudioCue.CueType.SoundEffect)
      this.mEffectVolume = value;
    else if (type == AudioCue.CueType.UI)
      this.mUIVolume = value;
    else if (type == AudioCue.CueType.Music)
      this.mMusicVolume = value;
  }

  public void SetPitch(float pitch)
  {
    this.mPitchEffect = pitch;
  }

  /// <summary>
  /// With worldPositionStays false, the listener keeps its local position and rotation under the
  /// new parent; detaching it resets it to the world origin.
  /// </summary>
  public void SetAudioListenerParent(Transform transform)
  {
    if (transform != null)
    {
      this.mAudioListener.transform.SetParent(transform, false);
    }
    else
    {
      this.mAudioListener.transform.SetParent(null, false);
      this.mAudioListener.transform.position = Vector3.zero;
      this.mAudioListener.transform.rotation = Quaternion.identity;
    }
  }

  /// <summary>
  /// Only successful loads are cached, so a missing clip is looked up through Resources again on
  /// every call.
  /// </summary>
  public AudioClip GetClip(string clipName)
  {
    if (this.mClipCache.ContainsKey(clipName))
      return this.mClipCache[clipName];
    AudioClip audioClip = Resources.Load<AudioClip>(clipName);
    if (audioClip != null)
      this.mClipCache.Add(clipName, audioClip);
    return audioClip;
  }

  /// <summary>
  /// Callers must use the text before any other audio call, because GetCue and the players rewrite
  /// this same buffer.
  /// </summary>
  public StringBuilder GetAudioStringBuilder()
  {
    return this.mStringBuilder;
  }

  public float GetPitch()
  {
    return this.mPitchEffect;
  }

  /// <summary>
  /// Reuses the head of the inactive list when there is one; a new player gets its own object with
  /// two AudioSources under the Audio parent.
  /// </summary>
  private AudioManager.PlayingCue GetPlayingCue()
  {
    if (this.mInactiveCues != null)
    {
      AudioManager.PlayingCue inactiveCue = this.mInactiveCues;
      this.mInactiveCues = this.mInactiveCues.mNext;
      return inactiveCue;
    }
    return new AudioManager.PlayingCue(this.mAudioParentObject);
  }

  /// <summary>
  /// Returns null before Initialize has created the cache. The Resources path is the cue name
  /// itself. Name is set on the loaded asset so IsCuePlaying(string) can match it. A missing cue is
  /// logged and not cached, so the load is tried again on the next request.
  /// </summary>
  private AudioCue GetCue(string name)
  {
    if (this.mCueCache == null)
      return null;
    if (this.mCueCache.ContainsKey(name))
      return this.mCueCache[name];
    this.mStringBuilder.Length = 0;
    this.mStringBuilder.Append(name);
    AudioCue audioCue = Resources.Load<AudioCue>(this.mStringBuilder.ToString());
    if (audioCue != null)
    {
      audioCue.Name = name;
      this.mCueCache.Add(name, audioCue);
    }
    else
      Logger.Log(string.Format("Warning! Couldn't find AudioCue '{0}'", name), LogPriority.Warning, LogTag.Default);
    return audioCue;
  }

  private bool IsCuePlaying(string name)
  {
    for (AudioManager.PlayingCue mActiveCue = this.mActiveCues; mActiveCue != null; mActiveCue = mActiveCue.mNext)
    {
      if (mActiveCue.Cue != null && mActiveCue.Cue.Name == name)
        return true;
    }
    return false;
  }

  private bool IsCuePlaying(AudioCue cue)
  {
    for (AudioManager.PlayingCue mActiveCue = this.mActiveCues; mActiveCue != null; mActiveCue = mActiveCue.mNext)
    {
      if (mActiveCue.Cue == cue)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Waiting counts down the start delay, Playing runs the clips, and Finished marks the player for
  /// collection by AudioManager.Update.
  /// </summary>
  public enum PlayingCueState
  {
    Waiting,
    Playing,
    Finished,
  }

  /// <summary>
  /// Plays one cue on two slots, 0 and 1. Each slot holds a clip index (-1 when idle) and the
  /// milliseconds elapsed in that clip's mStart-to-mEnd segment. The next clip starts in the idle
  /// slot when the other slot enters its fade-out, so consecutive clips overlap.
  /// </summary>
  public class PlayingCue
  {
    private int mNumClipsPlayed;
    /// <summary>
    /// Clip plays remaining; PlayNextClip decrements it.
    /// </summary>
    private int mLoopCount = 1;
    public AudioManager.PlayingCue mNext;
    public AudioManager.PlayingCueState mState;
    public int mId;
    private GameObject mGameObject;
    private AudioCue mCue;
    private int mDelay;
    private int[] mClipTime;
    private int[] mClipIndex;
    private GameObject mAudioGameObject;
    private AudioSource[] mAudioSources;
    /// <summary>
    /// Indices of the clips other than the start and end clips, in random order; mCurrentSuffle is
    /// the position of the last one used.
    /// </summary>
    private int[] mShuffledClips;
    private int mCurrentSuffle;

    public PlayingCue(GameObject mAudioParentObject)
    {
      this.mClipTime = new int[2];
      this.mClipIndex = new int[2];
      this.mAudioGameObject = new GameObject("AudioGameObject");
      this.mAudioGameObject.transform.parent = mAudioParentObject.transform;
      this.mAudioSources = new AudioSource[2];
      this.mAudioSources[0] = this.mAudioGameObject.AddComponent<AudioSource>();
      this.mAudioSources[0].playOnAwake = false;
      this.mAudioSources[1] = this.mAudioGameObject.AddComponent<AudioSource>();
      this.mAudioSources[1].playOnAwake = false;
    }

    public AudioCue Cue
    {
      get
      {
        return this.mCue;
      }
    }

    public void Play(AudioCue cue, GameObject gameObject, int delay)
    {
      if (cue == null)
      {
        Logger.Log("Error - Coul not play the audio cue because it is null.", LogPriority.Error, LogTag.Audio);
        this.mState = AudioManager.PlayingCueState.Finished;
      }
      else
      {
        // Clearing the cue first means any rejected cue leaves the player without one, and its
        // Update then marks it finished.
        this.mCue = null;
        if (cue.mClipDescs == null || cue.mClipDescs.Length == 0)
        {
          Logger.Log("Invalid Audio Cue, No clips: " + cue.Name, LogPriority.Error, LogTag.Audio);
        }
        else
        {
          for (int index = 0; index < cue.mClipDescs.Length; ++index)
          {
            if (string.IsNullOrEmpty(cue.mClipDescs[index].mClipName))
            {
              Logger.Log("Invalid Audio Cue, missing clip: " + cue.Name, LogPriority.Error, LogTag.Audio);
              return;
            }
          }
          // Start and end clips are optional: -1 means none, and any other value must index
          // mClipDescs.
          if (cue.mStartClip != -1 && (cue.mStartClip < 0 || cue.mStartClip >= cue.mClipDescs.Length))
          {
            Logger.Log("Invalid Audio Cue, invalid start clip: " + cue.Name, LogPriority.Error, LogTag.Audio);
          }
          else
          {
            if (cue.mEndClip != -1 && (cue.mEndClip < 0 || cue.mEndClip >= cue.mClipDescs.Length))
            {
              Logger.Log("Invalid Audio Cue, invalid end clip: " + cue.Name, LogPriority.Error, LogTag.Audio);
            }
            else
            {
              this.mCue = cue;
              this.mAudioSources[0].spatialBlend = cue.m3DEffect;
              this.mAudioSources[0].maxDistance = cue.m3DFalloffDist;
              this.mAudioSources[1].spatialBlend = cue.m3DEffect;
              this.mAudioSources[1].maxDistance = cue.m3DFalloffDist;
              // Clip references live on the shared cue asset and are reset on every Play, then
              // filled lazily by PlayNextClip through the AudioManager clip cache.
              this.mCue.Clips = new AudioClip[this.mCue.mClipDescs.Length];
              this.mDelay = delay;
              this.mNumClipsPlayed = 0;
              this.mState = AudioManager.PlayingCueState.Waiting;
              // mLoops counts repeats after the first play, so mLoops 2 gives 3 plays; -1 means
              // play without end, using int.MaxValue as the count.
              this.mLoopCount = this.mCue.mLoops;
              if (this.mLoopCount == -1)
                this.mLoopCount = int.MaxValue;
              else
                ++this.mLoopCount;
              this.mClipIndex[1] = this.mClipIndex[0] = -1;
              this.mGameObject = gameObject;
              // Example: 5 clips with start clip 0 and end clip 4 leave clips 1, 2 and 3 for the
              // shuffle buffer.
              int buffSize = this.mCue.mClipDescs.Length;
              if (this.mCue.mStartClip != -1)
                --buffSize;
              if (this.mCue.mEndClip != -1)
                --buffSize;
              this.mShuffledClips = new int[buffSize];
              int index1 = 0;
              for (int mStartClip = 0; mStartClip < this.mCue.mClipDescs.Length; ++mStartClip)
              {
                if (mStartClip != this.mCue.mStartClip && mStartClip != this.mCue.mEndClip)
                {
                  this.mShuffledClips[index1] = mStartClip;
                  ++index1;
                }
              }
              // Fisher-Yates shuffle: each pass swaps the last unshuffled slot with a random slot
              // at or before it.
              for (int index2 = 0; index2 < buffSize - 1; ++index2)
              {
                int index3 = buffSize - index2 - 1;
                int index4 = UnityEngine.Random.Range(0, buffSize - index2);
                int mShuffledClip = this.mShuffledClips[index4];
                this.mShuffledClips[index4] = this.mShuffledClips[index3];
                this.mShuffledClips[index3] = mShuffledClip;
              }
              // PlayNextClip advances before it reads, so the first shuffled pick is position 1,
              // or position 0 when only one clip is shuffled.
              this.mCurrentSuffle = 0;
              // Copies the target's localPosition into the audio object's localPosition under the
              // Audio parent; Update repeats this each frame.
              if (this.mGameObject != null)
                this.mAudioGameObject.transform.localPosition = this.mGameObject.transform.localPosition;
              // A zero tick with a zero delay starts the first clip at once, not one frame later.
              this.Update(0);
            }
          }
        }
      }
    }

    /// <summary>
    /// A waiting player ends at once. A playing one gets no further clips, and each active slot
    /// jumps forward to where its end fade begins, so it fades out and stops; a slot already past
    /// that point keeps its time.
    /// </summary>
    public void Stop()
    {
      switch (this.mState)
      {
        case AudioManager.PlayingCueState.Waiting:
          this.mState = AudioManager.PlayingCueState.Finished;
          break;
        case AudioManager.PlayingCueState.Playing:
          this.mLoopCount = 0;
          if (this.mClipIndex[0] != -1 && this.mClipTime[0] < this.mCue.mClipDescs[this.mClipIndex[0]].mEnd - this.mCue.mClipDescs[this.mClipIndex[0]].mStart - this.mCue.mEndFade)
            this.mClipTime[0] = this.mCue.mClipDescs[this.mClipIndex[0]].mEnd - this.mCue.mClipDescs[this.mClipIndex[0]].mStart - this.mCue.mEndFade;
          if (this.mClipIndex[1] == -1 || this.mClipTime[1] >= this.mCue.mClipDescs[this.mClipIndex[1]].mEnd - this.mCue.mClipDescs[this.mClipIndex[1]].mStart - this.mCue.mEndFade)
            break;
          this.mClipTime[1] = this.mCue.mClipDescs[this.mClipIndex[1]].mEnd - this.mCue.mClipDescs[this.mClipIndex[1]].mStart - this.mCue.mEndFade;
          break;
      }
    }

    /// <summary>
    /// Follows the target object, then converts seconds to whole milliseconds by truncation: 0.0166
    /// s becomes 16 ms.
    /// </summary>
    public void Update(float dTime)
    {
      if (this.mGameObject != null)
        this.mAudioGameObject.transform.localPosition = this.mGameObject.transform.localPosition;
      this.Update((int) (dTime * 1000f));
    }

    private void Update(int time)
    {
      switch (this.mState)
      {
        // Any overshoot of the delay becomes the first clip's start offset: a 100 ms delay and a
        // 116 ms tick leave mDelay at -16, so the clip starts 16 ms in.
        case AudioManager.PlayingCueState.Waiting:
          this.mDelay -= time;
          if (this.mDelay > 0)
            break;
          if (this.mCue == null)
          {
            this.mState = AudioManager.PlayingCueState.Finished;
            break;
          }
          this.PlayNextClip(0, -this.mDelay);
          this.UpdateClipVolume(0, 0);
          this.mState = AudioManager.PlayingCueState.Playing;
          break;
        case AudioManager.PlayingCueState.Playing:
          bool fadingOut0 = false;
          bool fadingOut1 = false;
          if (this.mClipIndex[0] != -1)
            fadingOut0 = this.UpdateClipVolume(0, time);
          if (this.mClipIndex[1] != -1)
            fadingOut1 = this.UpdateClipVolume(1, time);
          // While plays remain, both slots idle (for example after a clip failed to load) restart
          // on slot 0; otherwise a slot entering its fade-out starts the next clip on the idle
          // slot.
          if (this.mLoopCount > 0)
          {
            if (this.mClipIndex[0] == -1 && this.mClipIndex[1] == -1)
            {
              this.PlayNextClip(0, 0);
              this.UpdateClipVolume(0, 0);
              break;
            }
            // The new clip's offset is how far the old clip is past its crossfade point: a 5000 ms
            // segment with a 500 ms crossfade, at time 4520, starts the next clip 20 ms in.
            if (fadingOut0 && this.mClipIndex[1] == -1)
            {
              this.PlayNextClip(1, this.mClipTime[0] - (this.mCue.mClipDescs[this.mClipIndex[0]].mEnd - this.mCue.mClipDescs[this.mClipIndex[0]].mStart - this.mCue.mCrossFade));
              this.UpdateClipVolume(1, 0);
              break;
            }
            if (!fadingOut1 || this.mClipIndex[0] != -1)
              break;
            this.PlayNextClip(0, this.mClipTime[1] - (this.mCue.mClipDescs[this.mClipIndex[1]].mEnd - this.mCue.mClipDescs[this.mClipIndex[1]].mStart - this.mCue.mCrossFade));
            this.UpdateClipVolume(0, 0);
            break;
          }
          // With no plays left, the player finishes only once both slots have run out.
          if (this.mClipIndex[0] != -1 || this.mClipIndex[1] != -1)
            break;
          this.mState = AudioManager.PlayingCueState.Finished;
          break;
      }
    }

    /// <summary>
    /// Advances a slot's time and sets its volume. Returns true while the clip is in its fade-out
    /// window, which Update uses to start the next clip.
    /// </summary>
    private bool UpdateClipVolume(int which, int time)
    {
      bool fadingOut = false;
      int index = this.mClipIndex[which];
      if (index != -1)
      {
        this.mClipTime[which] += time;
        // Past the segment length the slot stops and goes idle, and the result stays false.
        if (this.mClipTime[which] > this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart)
        {
          this.mAudioSources[which].Stop();
          this.mClipIndex[which] = -1;
        }
        else
        {
          float fade = 1f;
          // When only this slot is active, the cue's first-and-only play fades in over mStartFade
          // and out over mEndFade. The cue's last play fades in over mCrossFade and out over
          // mEndFade. Any other play uses mCrossFade on both sides. With both slots active, both
          // ramps use mCrossFade.
          if (this.mClipIndex[0] != -1 && this.mClipIndex[1] == -1 || this.mClipIndex[0] == -1 && this.mClipIndex[1] != -1)
          {
            if (this.mNumClipsPlayed == 1 && this.mLoopCount == 0)
            {
              if ((double) this.mClipTime[which] < (double) this.mCue.mStartFade)
              {
                // A fade time of zero keeps fadeRate at 1, so nothing is divided by zero. The ramp
                // is linear: with mStartFade 400 at time 100, the fade is 0.25.
                float fadeRate = 1f;
                if ((double) this.mCue.mStartFade > 0.0)
                  fadeRate = 1f / this.mCue.mStartFade;
                fade = (float) this.mClipTime[which] * fadeRate;
              }
              else if ((double) this.mClipTime[which] > (double) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart) - (double) this.mCue.mEndFade)
              {
                float fadeRate = 1f;
                if ((double) this.mCue.mEndFade > 0.0)
                  fadeRate = 1f / this.mCue.mEndFade;
                fadingOut = true;
                // Example: a 3000 ms segment with mEndFade 500, at time 2750, gives 1 - (2750 -
                // 2500) / 500 = 0.5.
                fade = 1f - ((float) this.mClipTime[which] - (float) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart - this.mCue.mEndFade)) * fadeRate;
              }
            }
            else if (this.mLoopCount == 0)
            {
              if ((double) this.mClipTime[which] < (double) this.mCue.mCrossFade)
              {
                float fadeRate = 1f;
                if ((double) this.mCue.mCrossFade > 0.0)
                  fadeRate = 1f / this.mCue.mCrossFade;
                fade = (float) this.mClipTime[which] * fadeRate;
              }
              else if ((double) this.mClipTime[which] > (double) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart) - (double) this.mCue.mEndFade)
              {
                float fadeRate = 1f;
                if ((double) this.mCue.mEndFade > 0.0)
                  fadeRate = 1f / this.mCue.mEndFade;
                fadingOut = true;
                fade = 1f - ((float) this.mClipTime[which] - (float) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart - this.mCue.mEndFade)) * fadeRate;
              }
            }
            else if ((double) this.mClipTime[which] < (double) this.mCue.mCrossFade)
            {
              float fadeRate = 1f;
              if ((double) this.mCue.mCrossFade > 0.0)
                fadeRate = 1f / this.mCue.mCrossFade;
              fade = (float) this.mClipTime[which] * fadeRate;
            }
            else if ((double) this.mClipTime[which] > (double) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart) - (double) this.mCue.mCrossFade)
            {
              float fadeRate = 1f;
              if ((double) this.mCue.mCrossFade > 0.0)
                fadeRate = 1f / this.mCue.mCrossFade;
              fadingOut = true;
              fade = 1f - ((float) this.mClipTime[which] - (float) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart - this.mCue.mCrossFade)) * fadeRate;
            }
          }
          else if ((double) this.mClipTime[which] < (double) this.mCue.mCrossFade)
          {
            float fadeRate = 1f;
            if ((double) this.mCue.mCrossFade > 0.0)
              fadeRate = 1f / this.mCue.mCrossFade;
            fade = (float) this.mClipTime[which] * fadeRate;
          }
          else if ((double) this.mClipTime[which] > (double) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart) - (double) this.mCue.mCrossFade)
          {
            float fadeRate = 1f;
            if ((double) this.mCue.mCrossFade > 0.0)
              fadeRate = 1f / this.mCue.mCrossFade;
            fadingOut = true;
            fade = 1f - ((float) this.mClipTime[which] - (float) (this.mCue.mClipDescs[index].mEnd - this.mCue.mClipDescs[index].mStart - this.mCue.mCrossFade)) * fadeRate;
          }
          // Final volume is the category volume times the clip's own volume times the fade.
          this.mAudioSources[which].volume = AudioManager.Instance.GetVolume(this.mCue.mType) * this.mCue.mClipDescs[index].mVolume * fade;
          // Only PitchEffect cues follow the global pitch; other cues keep whatever pitch is
          // already set on the source.
          if (this.mCue.mType == AudioCue.CueType.PitchEffect)
            this.mAudioSources[which].pitch = AudioManager.Instance.GetPitch();
        }
      }
      return fadingOut;
    }

    /// <summary>
    /// Picks the clip for this play. The first play uses the start clip when one is set, and the
    /// last play (loop count 1) uses the end clip when one is set. Any other play takes the next
    /// shuffled clip; with nothing to shuffle, it falls back to the end clip, then the start clip.
    /// </summary>
    private void PlayNextClip(int which, int time)
    {
      int mClipIndex;
      if (this.mNumClipsPlayed == 0 && this.mCue.mStartClip != -1)
      {
        mClipIndex = this.mCue.mStartClip;
      }
      else
      {
        if (this.mLoopCount == 1 && this.mCue.mEndClip != -1)
        {
          mClipIndex = this.mCue.mEndClip;
        }
        else
        {
          ++this.mCurrentSuffle;
          if (this.mCurrentSuffle >= this.mShuffledClips.Length)
            this.mCurrentSuffle = 0;
          mClipIndex = this.mShuffledClips.Length > 0 ? this.mShuffledClips[this.mCurrentSuffle] : (this.mCue.mEndClip != -1 ? this.mCue.mEndClip : this.mCue.mStartClip);
        }
      }
      // Clips are loaded on first use and stored on the cue asset.
      if (this.mCue.Clips[mClipIndex] == null)
        this.mCue.Clips[mClipIndex] = AudioManager.Instance.GetClip(this.mCue.mClipDescs[mClipIndex].mClipName);
      if (this.mCue.Clips[mClipIndex] != null)
      {
        // time is the offset in ms into the segment; the source seeks to (mStart + time) / 1000
        // seconds, so mStart 1200 with offset 20 seeks to 1.22 s.
        this.mClipTime[which] = time;
        this.mClipIndex[which] = mClipIndex;
        this.mAudioSources[which].Stop();
        this.mAudioSources[which].clip = this.mCue.Clips[mClipIndex];
        this.mAudioSources[which].time = ((float) this.mCue.mClipDescs[mClipIndex].mStart + (float) time) * 0.001f;
        this.mAudioSources[which].Play();
      }
      else
      {
        // A failed load leaves the slot idle and is logged through the shared builder.
        this.mClipIndex[which] = -1;
        StringBuilder audioStringBuilder = AudioManager.Instance.GetAudioStringBuilder();
        audioStringBuilder.Length = 0;
        audioStringBuilder.Append("Unable to load audio clip: ");
        audioStringBuilder.Append(this.mCue.mClipDescs[mClipIndex].mClipName);
        Logger.Log(audioStringBuilder.ToString(), LogPriority.Warning, LogTag.Default);
      }
      // A failed load still uses up one play and counts as played.
      --this.mLoopCount;
      ++this.mNumClipsPlayed;
    }

    private AudioClip GetClipToPlay()
    {
      int index = 0;
      if (this.mCue.mClipDescs.Length > 1)
        index = UnityEngine.Random.Range(0, this.mCue.mClipDescs.Length);
      if (this.mCue.Clips[index] == null)
        this.mCue.Clips[index] = AudioManager.Instance.GetClip(this.mCue.mClipDescs[index].mClipName);
      return this.mCue.Clips[index];
    }
  }
}
