/*
 * Fades a title sprite in over 0.4 s and out over 0.2 s with linear tweens. Start makes the sprite
 * transparent. Showing blocks a repeated request in the same direction, and any running fade is
 * force-killed before the opposite one starts.
 */
using UnityEngine;

public class TitleBehavior : MonoBehaviour
{
    private SpriteRenderer mSprite;
    /// <summary>
    /// Flips when a fade starts, not when it ends, so a Hide during a fade-in is accepted.
    /// </summary>
    bool Showing;

    private TweenSequence Anim;

    // Start is called before the first frame update
    void Start()
    {
        mSprite = gameObject.GetComponent<SpriteRenderer>();
        mSprite.color = new Color(1, 1, 1, 0);
    }

    void Update()
    {
    }

    public void Show()
    {
        if (Showing)
        {
            return;
        }

        if (Anim != null)
        {
            Anim.ForceKill();
            Anim = null;
        }

        Showing = true;

        Anim = Tween.CreateSequence("Show", gameObject, () =>
        {
            // Clears the reference on completion so a later call doesn't kill a finished sequence.
            Anim = null;
        }, 0);

        Anim.AddClip(Tween.OnUpdate(UpdateShow, 0.4f, EaseType.Linear, 0));

        Anim.Play();
    }


    public void UpdateShow(float val)
    {
        mSprite.color = new Color(1, 1, 1, val);
    }

    public void Hide()
    {
        if (!Showing)
        {
            return;
        }

        if (Anim != null)
        {
            Anim.ForceKill();
            Anim = null;
        }

        Showing = false;

        Anim = Tween.CreateSequence("Show", gameObject, () =>
        {
            Anim = null;
        }, 0);

        Anim.AddClip(Tween.OnUpdate(UpdateHide, 0.2f, EaseType.Linear, 0));

        Anim.Play();
    }

    public void UpdateHide(float val)
    {
        // Alpha falls as the tween value rises; a value of 0.25 gives alpha 0.75.
        mSprite.color = new Color(1, 1, 1, 1 - val);
    }
}
