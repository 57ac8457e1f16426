/*
 * Panel of card-wide actions: the random, publish and missing-card buttons forward to
 * CardGeneratorManager, while save only sets a flag that LateUpdate turns into a screenshot from
 * the main camera, handed to SaveCard.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionWidget : BaseWidget
{
    [Header("Buttons")]
    [SerializeField] Button _btnRandom;
    [SerializeField] Button _btnSave;
    [SerializeField] Button _btnPushDevToProd;
    [SerializeField] Button _btnMissingCards;

    Camera _mainCamera;

    bool _snap = false;

    void Awake()
    {
        _mainCamera = Camera.main;
    }

    protected override void Setup()
    {
        _btnRandom.onClick.AddListener(OnClickRandom);
        _btnSave.onClick.AddListener(OnClickSave);
        _btnPushDevToProd.onClick.AddListener(OnClickPushDEVtoPROD);
        _btnMissingCards.onClick.AddListener(OnClickMissing);
    }

    void LateUpdate()
    {
        if (_snap)
        {
            _snap = false;
            TakeSnap();
        }
    }

    /// <summary>
    /// Renders at twice the screen size and copies a square whose side is the doubled screen width;
    /// for a 1080x1920 screen it reads 2160x2160 pixels starting at y = (1920 - 1080) * 2 = 1680.
    /// </summary>
    void TakeSnap()
    {
        // render to target texture
        RenderTexture rt = new RenderTexture(Screen.width * 2, Screen.height*2, 24);
        _mainCamera.targetTexture = rt;
        _mainCamera.Render();
        RenderTexture.active = rt;

        Texture2D screenShot = new Texture2D(Screen.width * 2, Screen.width * 2, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0f, (Screen.height - Screen.width) * 2, Screen.width * 2, Screen.width * 2), 0, 0);
        screenShot.Apply();
        
        // cleanup temp textures
        _mainCamera.targetTexture = null;
        RenderTexture.active = null;
        // The camera target and the active render texture are reset before the render texture is
        // destroyed, so later frames draw to the screen again.
        Destroy(rt);

        _cardGenerator.SaveCard(screenShot);
    }

    void OnClickRandom()
    {
        _cardGenerator.Randomize();
    }

    void OnClickSave()
    {
        _snap = true;
    }

    void OnClickPushDEVtoPROD()
    {
        _cardGenerator.PushToProduction();
    }

    void OnClickMissing()
    {
        _cardGenerator.MissingCards();
    }
}
