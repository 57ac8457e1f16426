/*
 * Marks a power button in the game scene: it places itself over the button, plays a one-second
 * fading flash and spins CometPivot so the comets circle. Terminate kills a running flash tween
 * before destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerButtonHighlight : MonoBehaviour
{

    public GameObject Glow;
    public GameObject Flash;
    public GameObject CometPivot;
    private TweenSequence FlashSeq;
    private TweenSequence GlowSeq;

    public ParticleSystem BlueComet;
    public ParticleSystem YellowComet;

    void Start()
    {

    }

    void Update()
    {
        // Turning 360 degrees times deltaTime makes one full turn per second, whatever the frame
        // rate.
        CometPivot.transform.Rotate(new Vector3(0, 0, 360.0f * Time.deltaTime));


    }

    public void Initialize(Vector3 pos, PowerUpType type)
    {


        // The position is converted from the UI camera to the viewport and back out through the
        // game camera, so the effect lands on the same screen spot.
        Vector3 uiCoords = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(pos);

        Vector3 worldPOS = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(uiCoords);

        gameObject.transform.position = worldPOS;


        Flash.SetActive(true);

        // The completion callback hides the flash and clears FlashSeq, so Terminate skips
        // ForceKill for a finished tween.
        FlashSeq = Tween.CreateComp("Flash").AddSequence(Flash,()=>{

            Flash.SetActive(false);

            FlashSeq = null;
        });
        FlashSeq.AddClip(Tween.OnUpdate(UpdateFlash, 1.0f,EaseType.EaseOutCubic)).Play();
    }

    public void Terminate()
    {
        if (FlashSeq != null) {
            FlashSeq.ForceKill();
            FlashSeq = null;
        }
        Destroy(gameObject);
    }


    /// <summary>
    /// At 0 the flash is opaque at scale 2.5; at 1 it is transparent at scale 0.5.
    /// </summary>
    public void UpdateFlash(float val)
    {
        Flash.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1.0f - val);
        Flash.transform.localScale = Vector3.one * (0.5f + 2.0f * (1.0f - val));
    }


    /// <summary>
    /// Scale 2 gives comet sizes of 0.8 and 0.6 and doubles the glow.
    /// </summary>
    public void UpdateScale(float scale)
    {
        BlueComet.startSize = 0.4f * scale;
        YellowComet.startSize = 0.3f * scale;
        Glow.transform.localScale = Vector3.one * scale;
    }
}
