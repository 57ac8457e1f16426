/*
 * Plays background music with one AudioSource per track and crossfades from the current track to a
 * new one. FadeToCue starts the new track at volume 0 and records both tracks. Update, called each
 * frame, then ramps them linearly by Time.deltaTime until the old track is stopped and destroyed.
 * Level music is kept on a stack, so an interrupting track can later give way to the one below it.
 * Every track's volume is scaled by Volume, which is 0 until SetVolume is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager
{
  private Dictionary<string, AudioCue> mCueCache = new Dictionary<string, AudioCue>();
  /// <summary>
  /// Every track started, keyed by id; this class adds entries and never removes them.
  /// </summary>
  private Dictionary<int, MusicManager.MusicCue> mMusicCues = new Dictionary<int, MusicManager.MusicCue>();
  private int mNextId = 1;
  /// <summary>
  /// The base level track sits at the bottom, with interrupting tracks above it.
  /// </summary>
  private Stack<string> mLevelMusicStack = new Stack<string>();
  private GameObject mMusicParent;
  private MusicManager.MusicCue mCurrentMusic;
  private MusicManager.MusicCue mFadingOut;
  private MusicManager.MusicCue mFadingIn;
  private float mCrossFadeTime;
  private float mFullCrossFadeTime;
  private bool mCrossFade;
  private static MusicManager s_Instance;

  public float Volume { get; private set; }

  public static MusicManager Instance
  {
    get
    {
      if (MusicManager.s_Instance == null)
        MusicManager.s_Instance = new MusicManager();
      return MusicManager.s_Instance;
    }
  }

  /// <summary>
  /// Example: with a 0.5 s crossfade and 0.2 s left, the old track plays at 0.4 and the new one at
  /// 0.6. When time runs out, or a zero-length fade was set, the new track goes to full volume and
  /// the old one is stopped.
  /// </summary>
  public void Update()
  {
    if (!this.mCrossFade)
      return;
    if ((double) this.mFullCrossFadeTime <= 0.0)
    {
      this.mCrossFade = false;
      this.mFadingIn.SetVolume(1f);
      this.mFadingOut.Stop();
    }
    else
    {
      this.mCrossFadeTime -= Time.deltaTime;
      float remaining = this.mCrossFadeTime / this.mFullCrossFadeTime;
      if (this.mFadingIn == null)
      {
        this.mCrossFade = false;
      }
      else
      {
        if (this.mFadingOut == null)
        {
          this.mCrossFade = false;
          this.mFadingIn.SetVolume(1f);
        }
        else if ((double) remaining <= 0.0)
        {
          this.mCrossFade = false;
          this.mFadingIn.SetVolume(1f);
          this.mFadingOut.Stop();
        }
        else
        {
          this.mFadingOut.SetVolume(remaining);
          this.mFadingIn.SetVolume(1f - remaining);
        }
      }
    }
  }

  public bool Initialize()
  {
    this.mMusicParent = new GameObject("Music");
    this.mCrossFade = false;
    return true;
  }

  /// <summary>
  /// The crossfade is set up before the new cue loads. MusicCue.Play makes the new track
  /// mCurrentMusic, and it begins silent. Returns -1 when no cue asset is found.
  /// </summary>
  private int FadeToCue(string cueName, float crossFade)
  {
    this.SetCrossFade(crossFade);
    if (this.mCurrentMusic != null)
      this.mFadingOut = this.mCurrentMusic;
    AudioCue cue = this.GetCue(cueName);
    if (cue == null)
      return -1;
    int index = this.PlayCue(cue);
    this.mFadingIn = this.mMusicCues[index];
    this.mFadingIn.SetVolume(0.0f);
    return index;
  }

  /// <summary>
  /// If a previous crossfade still has more than 0.01 s left, it is completed at once, so at most
  /// two tracks take part in a fade.
  /// </summary>
  private void SetCrossFade(float time)
  {
    this.mCrossFade = true;
    if ((double) this.mCrossFadeTime > 0.01)
    {
      if (this.mFadingOut != null)
        this.mFadingOut.Stop();
      this.mFadingIn.SetVolume(1f);
    }
    this.mCrossFadeTime = time;
    this.mFullCrossFadeTime = time;
  }

  /// <summary>
  /// Each play makes a new MusicCue with its own object under the Music parent; a null cue returns
  /// 0.
  /// </summary>
  private int PlayCue(AudioCue cue)
  {
    if (cue != null)
    {
      MusicManager.MusicCue musicCue = new MusicManager.MusicCue(this.mMusicParent);
      musicCue.Id = this.mNextId++;
      this.mMusicCues.Add(musicCue.Id, musicCue);
      musicCue.Play(cue);
      return musicCue.Id;
    }
    return 0;
  }

  /// <summary>
  /// Loads from the Audio/Cues resource folder and caches only successful loads. The asset's name
  /// is set to the requested name so that MusicCue.Name can be compared with it.
  /// </summary>
  private AudioCue GetCue(string name)
  {
    if (this.mCueCache.ContainsKey(name))
      return this.mCueCache[name];
    AudioCue audioCue = Resources.Load<AudioCue>("Audio/Cues/" + name);
    if (audioCue != null)
    {
      audioCue.name = name;
      this.mCueCache.Add(name, audioCue);
    }
    return audioCue;
  }

  /// <summary>
  /// Builds a one-clip cue in code from an asset-bundle clip at volume 1, and caches it with the
  /// resource cues under the same name key.
  /// </summary>
  private AudioCue GetDownloadedCue(string name)
  {
    if (this.mCueCache.ContainsKey(name))
      return this.mCueCache[name];
    AudioClip[] audioClipArray = new AudioClip[1];
    audioClipArray[0] = AssetBundleManager.Instance.GetAsset<AudioClip>(name);
    AudioCue audioCue = new AudioCue();
    audioCue.Clips = audioClipArray;
    audioCue.mClipDescs = new AudioCue.AudioCueClipDesc[1];
    audioCue.mClipDescs[0] = new AudioCue.AudioCueClipDesc();
    audioCue.mClipDescs[0].mVolume = 1f;
    if (audioCue != null)
    {
      audioCue.name = name;
      this.mCueCache.Add(name, audioCue);
    }
    return audioCue;
  }

  /// <summary>
  /// Only the current track is rescaled now; other tracks pick up the new value on their next
  /// SetVolume call.
  /// </summary>
  public void SetVolume(float f)
  {
    this.Volume = f;
    if (this.mCurrentMusic == null)
      return;
    this.mCurrentMusic.SetVolume(f);
  }

  public void LevelCompleteEnd()
  {
    MusicManager.Instance.FadeToCue("Score_LevelCompleteEnd", 0.5f);
  }

  public void LevelCompleteBegin()
  {
    MusicManager.Instance.FadeToCue("Score_LevelComplete", 0.25f);
  }

  /// <summary>
  /// Does nothing when the menu track is already current.
  /// </summary>
  public void StartMapMusic(float fadeTime)
  {
    string name = "Score_Menu";
    MusicManager.MusicCue mCurrentMusic = this.mCurrentMusic;
    if (mCurrentMusic != null && mCurrentMusic.Name == name)
      return;
    this.FadeToCue(name, fadeTime);
  }

  /// <summary>
  /// Speed levels use the timed track. Starting level music resets the stack to just this track.
  /// </summary>
  public void StartLevelMusic(float fadeTime)
  {
    string name = "Score_Gameplay";
    if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
      name = "Score_GameplayTimed";
    MusicManager.MusicCue mCurrentMusic = MusicManager.Instance.mCurrentMusic;
    if (mCurrentMusic != null && mCurrentMusic.Name == name)
      return;
    this.mLevelMusicStack.Clear();
    this.mLevelMusicStack.Push(name);
    MusicManager.Instance.FadeToCue(name, fadeTime);
  }

  public void InterruptLevelMusic(string newMusic, float fadeTime = 0.5f)
  {
    this.mLevelMusicStack.Push(newMusic);
    MusicManager.Instance.FadeToCue(newMusic, fadeTime);
  }

  /// <summary>
  /// Drops the interrupting track and fades to the one below it: after StartLevelMusic and one
  /// InterruptLevelMusic, resuming returns to the level track. If nothing is left after the pop,
  /// the music is unchanged.
  /// </summary>
  public void ResumeLevelMusic(float fadeTime = 0.5f)
  {
    if (this.mLevelMusicStack.Count > 0)
      this.mLevelMusicStack.Pop();
    if (this.mLevelMusicStack.Count <= 0)
      return;
    string name = this.mLevelMusicStack.Peek();
    if (name == null)
      return;
    MusicManager.Instance.FadeToCue(name, fadeTime);
  }

  private class MusicCue
  {
    public int Id;
    public GameObject AudioObject;
    public AudioSource MusicPlayer;
    private float mVolume;
    private float mCueVolue;
    public string Name;

    public MusicCue(GameObject musicParent)
    {
      this.AudioObject = new GameObject("AudioGameObject");
      this.AudioObject.transform.parent = musicParent.transform;
      this.MusicPlayer = this.AudioObject.AddComponent<AudioSource>();
      this.mVolume = 1f;
      this.Name = string.Empty;
    }

    /// <summary>
    /// Uses only the first clip description. The track loops when mLoops is -1 and otherwise plays
    /// once. Its volume is the clip's volume times this track's fade volume times
    /// MusicManager.Volume.
    /// </summary>
    public void Play(AudioCue cue)
    {
      if (cue == null || cue.mClipDescs.Length == 0)
      {
        Logger.Log("Error - Cannot Play Music Cue because cue is null.", LogPriority.Error, LogTag.Audio);
      }
      else
      {
        if (this.MusicPlayer == null)
        {
          Logger.Log("Error - Cannot Play Music Cue because Music Player Is Null", LogPriority.Error, LogTag.Audio);
        }
        else
        {
          this.MusicPlayer.clip = UnityEngine.Resources.Load<AudioClip>(cue.mClipDescs[0].mClipName);
          this.mCueVolue = cue.mClipDescs[0].mVolume;
          this.Name = cue.name;
          if (cue.mLoops == -1)
            this.MusicPlayer.loop = true;
          MusicManager.Instance.mCurrentMusic = this;
          this.MusicPlayer.volume = this.mCueVolue * this.mVolume * MusicManager.Instance.Volume;
          this.MusicPlayer.Play();
        }
      }
    }

    /// <summary>
    /// Stopping also destroys the track's object, together with its AudioSource.
    /// </summary>
    public void Stop()
    {
      if (this.MusicPlayer == null)
        return;
      this.MusicPlayer.Stop();
      UnityEngine.Object.Destroy(this.AudioObject);
    }

    public void SetVolume(float volume)
    {
      if (this.MusicPlayer == null)
        return;
      this.mVolume = volume;
      this.MusicPlayer.volume = this.mCueVolue * this.mVolume * MusicManager.Instance.Volume;
    }
  }
}
