/*
 * Drives every active TweenComp from one static registry. Each Tween component's Update and
 * LateUpdate forward the frame to every registered comp, so nothing animates unless some Tween
 * component is receiving Unity updates. CreateComp and CreateSequence add comps, while
 * CompComplete, KillAll and Initialize remove them. The static clip builders only construct
 * TweenClip objects and register nothing themselves.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Tween : MonoBehaviour
{
  /// <summary>
  /// This list is static, so it is shared by every Tween instance and persists until it is cleared
  /// or entries are removed.
  /// </summary>
  static List<TweenComp> mComps = new List<TweenComp>();
  /// <summary>
  /// KillAll sets this flag, and the next Update resets it.
  /// </summary>
  static bool mKillFrame = false;

  void Update()
  {
    if (mKillFrame)
      mKillFrame = false;

    // Count is re-read on every pass, so comps created during an update are updated in the same
    // frame.
    for (int i = 0; i < mComps.Count; i++)
    {
      mComps[i].Update();
    }
  }

  void LateUpdate()
  {
    for (int i = 0; i < mComps.Count; i++)
    {
      mComps[i].LateUpdate();
    }
  }

  void Initialize()
  {
    mComps.Clear();
  }

  public static TweenComp CreateComp(string tag)
  {
    TweenComp comp = new TweenComp(tag, true);
    // The comp is registered immediately and stays until CompComplete or KillAll removes it.
    mComps.Add(comp);
    return comp;
  }

  public static TweenSequence CreateSequence(string tag, GameObject obj, System.Action endAction = null, float delay = 0.0f)
  {
    TweenComp comp = new TweenComp(tag, true);
    mComps.Add(comp);
    // Returns the new sequence rather than its owning comp, which is reachable only through the
    // registry.
    TweenSequence seq = comp.AddSequence(obj, endAction, delay);
    return seq;
  }

  public static void CompComplete(TweenComp comp)
  {
    mComps.Remove(comp);
  }

  public static void KillAll()
  {
    // Kills every comp and then drops them all. StopAll, by contrast, stops each comp but leaves
    // it registered.
    for (int i = 0; i < mComps.Count; i++)
    {
      mComps[i].Kill();
    }
    mComps.Clear();
    mKillFrame = true;
  }

  public static void StopAll()
  {
    for (int i = 0; i < mComps.Count; i++)
    {
      mComps[i].Stop();
    }
  }

  public static void Print()
  {
    StringBuilder sb = new StringBuilder();
    sb.Append("ACTIVE TWEENS\n");
    for (int i = 0; i < mComps.Count; i++)
    {
      // Lists each comp's tag, followed by the clip type that each of its sequences is currently
      // playing.
      sb.Append("    " + i + ": " + mComps[i].Tag + "\n");

      for (int j = 0; j < mComps[i].Sequences.Count; j++)
      {
        sb.Append("          Seq " + j + ": Playing " + mComps[i].Sequences[j].CurrentClip.mType + "\n");
      }
    }
    sb.Append("---------------------------------------");
    Logger.Log(sb.ToString(), 2, LogTag.Default);
  }

  public static TweenClip MoveTo(Vector3 target, float time, EaseType ease = EaseType.Linear, float delay = 0.0f, bool relative = true)
  {
    // relative defaults to true. LocalMoveTo always passes false, while ScaleTo and RotateTo
    // always pass true.
    TweenClip clip = new TweenClip(TweenClipType.MoveTo, ease, target, time, delay, relative);
    return clip;
  }

  public static TweenClip LocalMoveTo(Vector3 target, float time, EaseType ease, float delay = 0.0f)
  {
    TweenClip clip = new TweenClip(TweenClipType.LocalMoveTo, ease, target, time, delay, false);
    return clip;
  }

  public static TweenClip ScaleTo(Vector3 target, float time, EaseType ease = EaseType.Linear, float delay = 0.0f)
  {
    TweenClip clip = new TweenClip(TweenClipType.ScaleTo, ease, target, time, delay, true);
    return clip;
  }

  public static TweenClip RotateTo(Vector3 target, float time, EaseType ease = EaseType.Linear, float delay = 0.0f)
  {
    TweenClip clip = new TweenClip(TweenClipType.RotateTo, ease, target, time, delay, true);
    return clip;
  }

  public static TweenClip Hold(Vector3 target, float time, bool local)
  {
    // The local argument fills the same constructor slot that relative fills in the other
    // builders. Ease is fixed to Linear and delay to zero.
    TweenClip clip = new TweenClip(TweenClipType.Hold, EaseType.Linear, target, time, 0.0f, local);
    return clip;
  }

  public static TweenClip OnUpdate(TweenClip.UpdateFunction func, float time, EaseType ease = EaseType.Linear, float delay = 0.0f)
  {
    // Uses the constructor that takes a callback instead of a target vector, with the same
    // arguments as OnLateUpdate apart from the clip type.
    TweenClip clip = new TweenClip(TweenClipType.Update, ease, time, delay, func);
    return clip;
  }

  public static TweenClip OnLateUpdate(TweenClip.UpdateFunction func, float time, EaseType ease, float delay = 0.0f)
  {
    TweenClip clip = new TweenClip(TweenClipType.LateUpdate, ease, time, delay, func);
    return clip;
  }

  public static TweenClip Shake(float frequency, Vector2 magnitude, float rotMagnitude, float time = 0.0f, float delay = 0.0f)
  {
    TweenClip clip = new TweenClipShake(TweenClipType.Shake, frequency, magnitude, rotMagnitude, time, delay);
    return clip;
  }

  public static TweenClip UIMoveTo(RectTransform rect, Vector3 target, float time, EaseType ease = EaseType.Linear, float delay = 0.0f)
  {
    TweenClip clip = new TweenClipUIMoveTo(rect, target, time, ease, delay);
    return clip;
  }

  public static TweenClip UIMoveBy(RectTransform rect, Vector3 target, float time, EaseType ease, float delay = 0.0f)
  {
    TweenClip clip = new TweenClipUIMoveBy(rect, target, time, ease, delay);
    return clip;
  }

  public static TweenClip UIFadeTo(Graphic graphic, float target, float time, EaseType ease, float delay)
  {
    TweenClip clip = new TweenClipUIFadeTo(graphic, target, time, ease, delay);
    return clip;
  }

  public static TweenClip UIFadeTo(List<Graphic> graphics, float target, float time, EaseType ease, float delay)
  {
    TweenClip clip = new TweenClipUIFadeTo(graphics, target, time, ease, delay);
    return clip;
  }

  public static TweenClip UIFadeTo(Graphic[] graphics, float target, float time, EaseType ease, float delay)
  {
    // The array overload copies the graphics into a new list and uses the list-taking clip.
    List<Graphic> list = new List<Graphic>();
    list.AddRange(graphics);
    TweenClip clip = new TweenClipUIFadeTo(list, target, time, ease, delay);
    return clip;
  }
}
