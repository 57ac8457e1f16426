/*
 * A pregame booster slot that shows a power-up's icon together with its owned count, a selected
 * state, or a "none left" marker, and lets the player pick the booster before the level. SetData
 * stores the type, maps it to an inventory id and applies the active or locked look. HandleClick
 * toggles selection on active slots and shakes locked ones. Selecting with an empty inventory
 * either shows an offline message or opens the power-up store with SelectBooster as its callback.
 * RedrawBooster reads the inventory each time it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PG_BoosterController : DialogController {
	public Text CountNumber;
	public GameObject NoneLeft;
	public Image BoosterImage;
	public GameObject SelectedBacking;
	public GameObject Selected;
	public GameObject LockIcon;
	RCRID mID;
	PowerUpType mType;
	Image mSelectedBackingImage;
	RectTransform mRect;
	bool mSelected;
	bool mActive;

	TweenSequence mShakeSeq;

	/// <summary>
	/// The rest position is captured on the first shake only, so a shake started during another
	/// shake still returns to the original spot.
	/// </summary>
	bool mSetPosition;
	Vector3 mPos;

	public int Count{
		get{
			return Inventory.Instance.CountOf(mID);
		}
	}

	public override bool Initialize( string name){
		base.Initialize(name);
		mSelectedBackingImage = SelectedBacking.GetComponent<Image>();
		mRect = this.gameObject.GetComponent<RectTransform>();
		return true;
	}

	public override void Terminate(){
		base.Terminate();
	}

	public override void Enter(){
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate){
		base.Exit(terminate);
		Exited();
	}

	public void SetData(PowerUpType type, bool active = true){
		mActive = active;
		mType = type;
		mID = GameUtils.GetRCRIDForPowerUpType(mType);
		if(mActive){
			BoosterImage.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mID));
			LockIcon.SetActive(false);
		}else{
			BoosterImage.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mID) + "_faded");
			// A locked slot uses the "_faded" sprite at 60% alpha and shows the lock icon.
			BoosterImage.color = new Color(1,1,1,0.6f);
			LockIcon.SetActive(true);
		}
		RedrawBooster();
	}

	public void HandleClick(){
		if(mActive){
			if(!mSelected){
				TrySelect();
			}else{
				DeselectBooster();
			}
		}else{
			//Animate Lock Shake
			if(mShakeSeq != null){
				mShakeSeq.ForceKill();
			}

			if(!mSetPosition){
				mSetPosition = true;
				mPos = mRect.anchoredPosition;
			}
			mShakeSeq = Tween.CreateSequence("InactiveShake", this.gameObject);
			// The path is -5, +5, -5, +5, -5 and back to 0: six moves of 0.05 seconds each, 0.3
			// seconds in total.
			mShakeSeq.AddClip(Tween.UIMoveTo(mRect, mPos + new Vector3(-5, 0), 0.05f));
			for(int i = 0; i < 2; ++i){
				mShakeSeq.AddClip(Tween.UIMoveTo(mRect, mPos + new Vector3(5, 0), 0.05f));
				mShakeSeq.AddClip(Tween.UIMoveTo(mRect, mPos + new Vector3(-5, 0), 0.05f));
			}
			mShakeSeq.AddClip(Tween.UIMoveTo(mRect, mPos + new Vector3(0, 0), 0.05f));
			mShakeSeq.Play();	
		}
	}

	void TrySelect(){
		if(Inventory.Instance.CountOf(mID)> 0){
			SelectBooster();
		}else{
			// With no connection, a localized message is shown instead of the store.
			if(!NetworkTest.ConnectionTest(null, null)){
				GenericDialogController gdc = DialogManager.Instance.Show<GenericDialogController>("GenericDialog");
				gdc.SetData(CSVManager.Get("GameText", "generic_msg_3",  CSVManager.Language));
			}else{
				PowerUpStoreController gs =(PowerUpStoreController) DialogManager.Instance.Show("PowerUpStoreDialog");

				// The store dialog is set up only when the shop has a slot keyed by the power-up
				// type's name.
				if(!StoreManager.Instance.Shop.StoreSlots.ContainsKey(mType.ToString()))
					return;

				// The level id stays -1 unless the module's parent is a PreGameController.
				long lvlId = -1;
				PreGameController hud = this.ModuleParent as PreGameController;
				if(hud) lvlId = hud.LevelID;

				StoreItem si = StoreManager.Instance.GetStoreItemForStoreSlot(mType.ToString());

				gs.SetUp(si, SelectBooster, null, lvlId);
			}
		}
	}
		
	void SelectBooster(){
		mSelected = true;
		Game.Instance.PowerUps.PrepPregameBooster(mType);
		RedrawBooster();
	}

	void DeselectBooster(){
		mSelected = false;
		Game.Instance.PowerUps.UnPrepPregamePowerup(mType);
		RedrawBooster();
	}

	void RedrawBooster(){
		// Exactly one of three looks is applied: selected hides the count, owned shows it, and an
		// empty inventory shows NoneLeft.
		if(mSelected){
			Selected.SetActive(true);
			mSelectedBackingImage.enabled = true;
			NoneLeft.SetActive(false);
			CountNumber.enabled = false;
		}else if(Inventory.Instance.CountOf(mID) > 0){
			Selected.SetActive(false);
			mSelectedBackingImage.enabled = false;
			NoneLeft.SetActive(false);
			CountNumber.enabled = true;
			CountNumber.text = Inventory.Instance.CountOf(mID).ToString();
		}else{
			Selected.SetActive(false);
			mSelectedBackingImage.enabled = false;
			NoneLeft.SetActive(true);
			CountNumber.enabled = false;
		}
	}
}
