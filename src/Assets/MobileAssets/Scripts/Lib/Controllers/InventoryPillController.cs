/*
 * Top-of-screen pill that shows lives and gems, with a gem icon that swells as collected-gem
 * particles arrive. The count properties are read as string bindings, and reading GemsCount also
 * refreshes mGems and widens the panel to fit the number of digits. Content starts 200 units up,
 * slides down on Enter and slides back up on Exit.
 */
using UnityEngine;

public class InventoryPillController : DialogController
{
    public GameObject Content;

    public GameObject InventoryPanel;
    private int mGems;
    public GameObject GemImage;
    private int mParticleHitCount;
    private TweenSequence mGemSwell;
    private Vector3 mMaxGemScale;
    private Vector3 mInitialGemScale;


    public string LivesCount
    {
        get
        {
            return (Inventory.Instance.CountOf(RCRID.Life)).ToString();
        }
    }

    public string GemsCount
    {
        get
        {
            // Reading this property has a side effect: it caches the count and resizes the frame.
            mGems = Inventory.Instance.CountOf(RCRID.Gem);
            SetFrameSize();
            return mGems.ToString();
        }
    }

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		MoveBy(Content, new Vector3(0, 200, 0));
        mInitialGemScale = GemImage.transform.localScale;
        mMaxGemScale = mInitialGemScale * 1.5f;
		return true;
	}

	public override void Terminate () {
		base.Terminate();
	}

    public void CollectGemUI()
    {
        GameObject gemImage = GemImage.gameObject;
        var currentGemScale = gemImage.transform.localScale;
        // How far the icon already is toward its maximum size: 0 at the initial scale, 1 at 1.5
        // times it.
        float currentScalar = ((currentGemScale.magnitude - mInitialGemScale.magnitude) /
                               (mMaxGemScale.magnitude - mInitialGemScale.magnitude));

        // Only every sixth hit plays a swell. The first five calls count up from 0 to 5, and the
        // sixth plays the swell and resets the counter.
        if (mParticleHitCount < 5)
        {
            mParticleHitCount++;
        }
        else
        {
            // Any swell still running is killed first, so two sequences never drive the scale at
            // once.
            if (mGemSwell != null) { mGemSwell.ForceKill(); }

            mGemSwell = Tween.CreateComp("test")
                .AddSequence(gemImage);
            // Growth time shrinks with the scale already reached: 0.08 s from the initial size,
            // 0.04 s from halfway. The shrink back always takes 0.1 s.
            mGemSwell.AddClip(Tween.ScaleTo(mMaxGemScale, 0.08f*(1f - currentScalar), EaseType.Linear));
            mGemSwell.AddClip(Tween.ScaleTo(mInitialGemScale, 0.1f, EaseType.Linear));
            mGemSwell.Play();
            mParticleHitCount = 0;
        }
    }

	public override void Enter()
	{
		base.Enter();
		SlideDown(Content, 200, 0.5f, Entered);
        UIBindings.Instance.Refresh("LivesCount");
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
	    // The static ModalCount, shared by all instances, is reset to 0 whenever a pill exits.
	    ModalCount = 0;
        SlideUp(Content, 200, 0.5f, Exited);
	}

    public void PurchaseGems()
    {
	    ShopController shopController = (ShopController)DialogManager.Instance.Show("ShopDialog");
	    shopController.SetData(null, null, null, SpendPath.PlainGemStore);
    }

    private void SetFrameSize() 
    {
        RectTransform r = InventoryPanel.GetComponent<RectTransform>();
        int size = mGems.ToString().Length;
        // Width is 184 plus 15 per digit, so 1250 gems gives 184 + 4 × 15 = 244.
        r.sizeDelta = new Vector3(184 + size * 15, 60, 0);
    }

    public static int ModalCount = 0;
}
