/*
 * Places a marker showing the player's picture above a map marker, then fades it in and optionally
 * slides it to a second marker. Initialize loads the picture and makes both renderers fully
 * transparent. PlaceAboveMarker sizes and positions the marker from the target's scale and type.
 * It then runs a move and an alpha tween together, and these drive UpdateMarker. When a second
 * marker is given, the fade's completion starts MoveToMarker.
 */
using System;
using UnityEngine;

public class PlayerMarker : MonoBehaviour
{
	public SpriteRenderer Background;
	public SpriteRenderer Icon;
	public GameObject HolidayEmbelishment;

	private void Update()
    {
	}

	public void Initialize()
    {
		SetPicture();

		Background.color = new Color(1, 1, 1, 0);
		Icon.color = new Color(1, 1, 1, 0);
    }

	public void PlaceAboveMarker(BaseMapMarker marker, BaseMapMarker toMarker = null, Action onComplete = null)
	{
		if (marker == null)
		{
			return;
		}

		// A lone placement fades over 1 s; when a follow-up slide to toMarker is queued, the fade
		// shortens to 0.65 s.
		float time = toMarker == null ? 1f : 0.65f;

		float scale = 1f;
		if (marker.MarkerType == MapMarkerType.Episode
			|| marker.MarkerType == MapMarkerType.EpisodeReward)
		{
			float val = marker.gameObject.transform.localScale.x;
			gameObject.transform.localScale = Vector3.one * val;

			float height;

			// While a marathon is active the marker sits lower, at 1.1 rather than 1.5 times the
			// episode marker's scale.
			if (EpisodeManager.Instance.MarathonActive)
			{
				height = 1.1f * val;
			}
			else
			{
				height = 1.5f * val;
			}
			gameObject.transform.position = marker.transform.position + new Vector3(0, height, 0);
		}
		else
		{
			// Other marker types scale relative to a base scale of 0.4: a marker with localScale.x
			// 0.8 gives scale 2 and an offset of 4 units up.
			scale = marker.gameObject.transform.localScale.x / 0.4f;
			gameObject.transform.localScale = Vector3.one * scale;
			gameObject.transform.position = marker.transform.position + new Vector3(0, 2 * scale, 0);
		}

		TweenComp comp = Tween.CreateComp("PlayerMarkerAnimation");

		TweenSequence moveSeq = comp.AddSequence(gameObject, null, 0);
		moveSeq.AddClip(Tween.MoveTo(new Vector3(0, -0.4f, 0), time, EaseType.EaseOutCubic, 0, true));

		// Both sequences belong to the same comp with the same time and easing, so the move and
		// the fade finish together and trigger a single OnComplete.
		TweenSequence shiftSeq = comp.AddSequence(gameObject, null, 0);
		shiftSeq.AddClip(Tween.OnUpdate(UpdateMarker, time, EaseType.EaseOutCubic, 0));

		if (toMarker != null)
		{
			// The slide to toMarker starts when the fade ends, and onComplete is invoked right
			// after starting it, not after the slide finishes.
			comp.OnComplete = ()=> 
			{
				MoveToMarker(toMarker);
				onComplete?.Invoke();
			};
		}
		else
		{
			comp.OnComplete = onComplete;
		}

		comp.Play();
	}

	public void MoveToMarker(BaseMapMarker marker)
    {
		Logger.Log("Move Player Marker to Map Marker: " + marker.Id, 1, LogTag.Map);

		// Only the x difference to the marker's Container is computed, which drives a 0.5 s
		// horizontal slide.
		float dist = marker.Container.transform.position.x - gameObject.transform.position.x;

		TweenComp comp = Tween.CreateComp("PlayerMarkerAnimation");

		TweenSequence moveSeq = comp.AddSequence(gameObject, null, 0);
		moveSeq.AddClip(Tween.MoveTo(new Vector3(dist, 0, 0), 0.5f, EaseType.EaseInOutCubic, 0, true));

		comp.Play();
	}

	public void UpdateMarker(float val)
    {
		// The tween value is used directly as alpha on white, so the sprites keep their own
		// colours.
		Color col = new Color(1, 1, 1, val);

		Background.color = col;
		Icon.color = col;
	}

	public void SetPicture()
    {
		Texture2D tex = SaveUtils.GetCurrentPictureTexture();
		SetImage(tex);
    }

	private void SetImage(Texture2D tex)
    {
		// A new Sprite is built over the whole texture with a centred pivot on every call.
		Rect rec = new Rect(0, 0, tex.width, tex.height);
		Sprite sprite = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f));

		Icon.sprite = sprite;
	}
}
