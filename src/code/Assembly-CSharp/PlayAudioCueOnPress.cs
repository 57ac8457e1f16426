/*
 * Plays the named cue through AudioManager on pointer down, skipping it while a cue of that name
 * is already playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[UnityEngine.AddComponentMenu("Audio/Play Audio Cue On Press")]
public class PlayAudioCueOnPress : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
  public string mAudioCue;

  private void Start()
  {
  }

  public void OnPointerDown(PointerEventData data)
  {
    AudioManager.Instance.PlayCue(this.mAudioCue, 0, false);
  }
}
