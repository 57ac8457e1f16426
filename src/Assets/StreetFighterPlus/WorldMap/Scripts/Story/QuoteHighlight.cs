/*
 * Dims the Game camera view with a black sprite that starts hidden. Show fades it from alpha 0 to
 * 0.75, and Hide fades it back to 0 and deactivates it.
 */
using UnityEngine;

public class QuoteHighlight : MonoBehaviour
{
    SpriteRenderer sr;
    bool Play;
    float Ticker;
    float Target;
    float Origin;
    /// <summary>
    /// Fade duration in seconds; the name hides UnityEngine.Time, so Update qualifies it.
    /// </summary>
    float Time = 0.5f;

    void Start()
    {
        gameObject.SetActive(false);
        Vector3 camerapos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        gameObject.transform.position = new Vector3(camerapos.x, camerapos.y, 0);

        // One unit larger than the world view so the sprite covers the edges.
        gameObject.transform.localScale = new Vector3(Utils.WorldWidth("Game") + 1, Utils.WorldHeight("Game") + 1, 1);
        sr = gameObject.GetComponent<SpriteRenderer>();
        sr.color = new Color(0, 0, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (Play)
        {
            Ticker += UnityEngine.Time.deltaTime;

            if (Ticker >= Time)
            {
                Color finalpos = new Color(0, 0, 0, Target);
                sr.color = finalpos;
                Play = false;
                if (Target < .01f)
                {
                    gameObject.SetActive(false);
                }
            }
            // Interpolates Origin to Target: Hide at Ticker 0.25 gives 0.75 - 0.5*0.75 = 0.375.
            float percent = Mathf.Min(Ticker / Time, 1f);
            float offset = Origin + percent * (Target - Origin);
            sr.color = new Color(0, 0, 0, offset);
        }

    }

    public void Show()
    {
        gameObject.SetActive(true);
        Target = .75f;
        Ticker = 0;
        Play = true;
        sr.color = new Color(0, 0, 0, 0);
        Origin = 0;
    }

    public void Hide()
    {
        Target = 0;
        Ticker = 0;
        Play = true;
        sr.color = new Color(0, 0, 0, .75f);
        Origin = .75f;
    }
}
