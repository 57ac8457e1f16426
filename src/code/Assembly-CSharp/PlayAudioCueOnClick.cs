/*
 * Plays the named cue through AudioManager when the Button on the same object is clicked, with
 * allowMultiple false, so a cue already playing is not started again.
 */
using UnityEngine;
using UnityEngine.Events;

[UnityEngine.AddComponentMenu("Audio/Play Audio Cue On Click")]
public class PlayAudioCueOnClick : MonoBehaviour
{
  public string mAudioCue;
  private UnityEngine.UI.Button mButton;

  private void Start()
  {
    this.mButton = this.gameObject.GetComponent<UnityEngine.UI.Button>();
    if (!(this.mButton != null))
      return;
    this.mButton.onClick.AddListener(new UnityAction(this.ButtonClicked));
  }

  private void ButtonClicked()
  {
    AudioManager.Instance.PlayCue(this.mAudioCue, 0, false);
  }
}
