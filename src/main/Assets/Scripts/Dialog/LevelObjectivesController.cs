/*
 * Backs a level-editor dialog that edits a level's move or time limit, three star goals and up to
 * three objectives, reading them from and writing them back to LevelEditor.Instance.mThisLevel.
 * Initialize loads the numeric values, and Entered then fills the objective names once, which
 * drives the drop-downs. Each time an objective name is assigned, every per-objective settings
 * module is saved into the level's spawn tiles, removed and rebuilt. Exit calls SaveChanges, which
 * rewrites the objectives, game mode, limits and star goals and flushes any open spawn-tile module
 * settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelObjectivesController : DialogController
{									

    #region Properties

    /// <summary>
    /// Only a positive MovesLimit matters to SaveChanges: when it is above zero the level becomes a
    /// moves level and TimeLimit is ignored.
    /// </summary>
    public int MovesLimit { get; set; }
    public int TimeLimit { get; set; }
    public int Star1Goal { get; set; }
    public int Star2Goal { get; set; }
    public int Star3Goal { get; set; }

    /// <summary>
    /// Backing field for the first objective's type name, where "None" means the slot is empty; the
    /// other two objective slots follow the same pattern.
    /// </summary>
    private string mObjectiveOne;
    public string ObjectiveOne
    {
        get {
            return mObjectiveOne;
        }
        set {
            mObjectiveOne = value;
            // Any assignment, even of an unchanged value, tears down and rebuilds the settings
            // modules for all three slots, not just this one.
            PopulateAllObjectiveControls();
        }
    }

    private string mObjectiveTwo;
    public string ObjectiveTwo 
    {
        get {
            return mObjectiveTwo;
        }
        set {
            mObjectiveTwo = value;
            PopulateAllObjectiveControls();
        }
    }

    private string mObjectiveThree;
    public string ObjectiveThree 
    {
        get {
            return mObjectiveThree;
        }
        set {
            mObjectiveThree = value;
            PopulateAllObjectiveControls();
        }
    }

    /// <summary>
    /// The amounts are set in Initialize before any objective name is assigned, so they already
    /// hold level values when PopulateAllObjectiveControls reads them.
    /// </summary>
    public int ObjectiveOneAmount { get; set; }
    public int ObjectiveTwoAmount { get; set; }
    public int ObjectiveThreeAmount { get; set; }

    public bool ObjectiveTwoVisible
    {
        get { return ObjectiveOne != "None"; }
    }

    public bool ObjectiveThreeVisible
    {
        get { return ObjectiveTwo != "None" || ObjectiveTwo != "None"; }
    }

    #endregion

    #region Private variables

    private int mStarRequirement;

    /// <summary>
    /// ColorCollectItems holds the UI line modules built by AddColorItem, and RemoveColorObjective
    /// drops an item's Data from ColorCollectGoals along with the item.
    /// </summary>
    private List<ObjectiveData> ColorCollectGoals = new List<ObjectiveData>();
    private List<DebugColorItemController> ColorCollectItems = new List<DebugColorItemController>();

    #endregion

    #region DialogController Implementation

    //-----------------------------------------------------------------------------------------------------
    //  InitializeMethod
    //-----------------------------------------------------------------------------------------------------
    public override bool Initialize(string name)
    {
        // Moving the dialog 600 units down here and sliding it up 600 in Enter makes it open from
        // below and come to rest where it started.
        base.Initialize(name);
        MoveBy(this.gameObject, new Vector3(0f, -600f, 0f));
        // Loads only the numeric values; objective names wait for Entered so the settings modules
        // are built after the dialog is shown.
        PopulateNumberSliders();
        return true;
    }

    //-----------------------------------------------------------------------------------------------------
    //  Enter
    //-----------------------------------------------------------------------------------------------------
    public override void Enter()
    {
        base.Enter();
        // Entered is handed to SlideUp as its callback argument, tying PopulateFields to the
        // slide.
        SlideUp(this.gameObject, 600f, .25f, Entered, 0f, EaseType.EaseOutQuart);
    }

    //-----------------------------------------------------------------------------------------------------
    //  Exit
    //-----------------------------------------------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Saving happens before the slide-down starts, so level data is written even if the exit
        // animation is cut short.
        SaveChanges();

        SlideDown(this.gameObject, 600f, .25f, Exited, 0f, EaseType.EaseOutQuad);
    }

    //-----------------------------------------------------------------------------------------------------
    //  Entered
    //-----------------------------------------------------------------------------------------------------
    public override void Entered()
    {
        base.Entered();

        PopulateFields();
    }

    #endregion

    #region Methods

    //-----------------------------------------------------------------------------------------------------
    //  PopulateNumberSliders
    //-----------------------------------------------------------------------------------------------------
    private void PopulateNumberSliders()
    {
        MovesLimit = LevelEditor.Instance.GetMoves();
        TimeLimit = LevelEditor.Instance.GetSeconds();
        Star1Goal = LevelEditor.Instance.GetStarGoal(1);
        Star2Goal = LevelEditor.Instance.GetStarGoal(2);
        Star3Goal = LevelEditor.Instance.GetStarGoal(3);

        // Each objective slot reads its amount only if the level has that many objectives; a level
        // with one objective gives amounts of N, 0 and 0.
        if (LevelEditor.Instance.mThisLevel.Objectives.Count > 0)
        {
            ObjectiveOneAmount = LevelEditor.Instance.mThisLevel.Objectives [0].Amount;
        }
        else
        {
            ObjectiveOneAmount = 0;
        }

        if (LevelEditor.Instance.mThisLevel.Objectives.Count > 1)
        {
            ObjectiveTwoAmount = LevelEditor.Instance.mThisLevel.Objectives [1].Amount;
        }
        else 
        {
            ObjectiveTwoAmount = 0;
        }

        if (LevelEditor.Instance.mThisLevel.Objectives.Count > 2)
        {
            ObjectiveThreeAmount = LevelEditor.Instance.mThisLevel.Objectives [2].Amount;
        }
        else
        {
            ObjectiveThreeAmount = 0;
        }
    }

    /// <summary>
    /// Set at the end of PopulateFields so that re-entering the dialog does not reload names or add
    /// the color items a second time.
    /// </summary>
    private bool Populated;

    //-----------------------------------------------------------------------------------------------------
    //  PopulateFields
    //-----------------------------------------------------------------------------------------------------
    public void PopulateFields()
    {
        // After the first fill, later entries keep whatever the dialog holds rather than reloading
        // from the level.
        if (Populated == true) return;

        if (LevelEditor.Instance.mThisLevel.Objectives.Count > 0)
        {
            // Each of these three assignments runs PopulateAllObjectiveControls, so the modules
            // are rebuilt three times while the fields fill; by the last one all three names are
            // set.
            ObjectiveOne = LevelEditor.Instance.mThisLevel.Objectives [0].Type.ToString ();
        }
        else
        {
            ObjectiveOne = "None";
        }

        if (LevelEditor.Instance.mThisLevel.Objectives.Count > 1)
        {
            ObjectiveTwo = LevelEditor.Instance.mThisLevel.Objectives [1].Type.ToString ();
        }
        else
        {
            ObjectiveTwo = "None";
        }

        if (LevelEditor.Instance.mThisLevel.Objectives.Count > 2)
        {
            ObjectiveThree = LevelEditor.Instance.mThisLevel.Objectives [2].Type.ToString ();
        }
        else
        {
            ObjectiveThree = "None";
        }

        // The drop-downs are set from the final names, with ActiveDropDown passed in to each.
        Objective1DropDown.SetSelection(ObjectiveOne, ActiveDropDown);
        Objective2DropDown.SetSelection(ObjectiveTwo, ActiveDropDown);
        Objective3DropDown.SetSelection(ObjectiveThree, ActiveDropDown);

        // Builds a UI line for every stored color goal, then lays all of them out in one pass.
        for (int i = 0; i < ColorCollectGoals.Count; i++)
        {
            AddColorItem(ColorCollectGoals [i]);
        }
        DisplayColorCollectGoals();

        Populated = true;
    }

    private DialogController mObjectiveOneControl;
    private DialogController mObjectiveTwoControl;
    private DialogController mObjectiveThreeControl;

    //-----------------------------------------------------------------------------------------------------
    //  PopulateAllObjectiveControls
    //-----------------------------------------------------------------------------------------------------
    private void PopulateAllObjectiveControls()
    {
        // Each existing module's edits are written to the level's spawn tiles before it is
        // removed, so rebuilding the modules does not lose unsaved values.
        if (mObjectiveOneControl != null)
        {
            SaveObjectiveControlSettings(mObjectiveOneControl);
            DialogManager.Instance.RemoveModuleOld(mObjectiveOneControl, this);
            mObjectiveOneControl = null;
        }
        if (mObjectiveTwoControl != null)
        {
            SaveObjectiveControlSettings(mObjectiveTwoControl);
            DialogManager.Instance.RemoveModuleOld(mObjectiveTwoControl, this);
            mObjectiveTwoControl = null;
        }
        if (mObjectiveThreeControl != null)
        {
            SaveObjectiveControlSettings(mObjectiveThreeControl);
            DialogManager.Instance.RemoveModuleOld(mObjectiveThreeControl, this);
            mObjectiveThreeControl = null;
        }

        // A slot named "None" leaves its field null, which the save and teardown steps check
        // before touching it.
        if (ObjectiveOne != "None")
        {
            mObjectiveOneControl = PopulateObjectiveControls(ObjectiveOne, ObjectiveOneAmount, ObjectiveOneControl);
        }

        if (ObjectiveTwo != "None")
        {
            mObjectiveTwoControl = PopulateObjectiveControls(ObjectiveTwo, ObjectiveTwoAmount, ObjectiveTwoControl);
        }

        if (ObjectiveThree != "None")
        {
            mObjectiveThreeControl = PopulateObjectiveControls(ObjectiveThree, ObjectiveThreeAmount, ObjectiveThreeControl);
        }
    }

    //-----------------------------------------------------------------------------------------------------
    //  PopulateObjectiveControls
    //-----------------------------------------------------------------------------------------------------
    private DialogController PopulateObjectiveControls(string typeString, int amount, GameObject container)
    {
        // Only the two letter-drop objective types get a module; every other type returns null, so
        // that slot has no spawn settings to save.
        ObjectiveType type = Utils.ParseEnum<ObjectiveType>(typeString);

        if (type == ObjectiveType.DropLetter || type == ObjectiveType.StrongDropLetter)
        {
            return CreateSpecialTileModule(type, container);
        }
        
        return null;
    }

    //-----------------------------------------------------------------------------------------------------
    //  SaveObjectiveControlSettings
    //-----------------------------------------------------------------------------------------------------
    private void SaveObjectiveControlSettings(DialogController dc)
    {
        // Modules of any other controller type are ignored, so only special-tile settings reach
        // the level's spawn data.
        SpecialTileSettingsController sc = dc as SpecialTileSettingsController;
        if (sc != null)
        {
            SpawnData spawnData = new SpawnData( sc.TileType,
                                                 sc.Active,
                                                 sc.Weight,
                                                 sc.Max,
                                                 sc.MaxAtOnce,
                                                 sc.GrossMovesInterval,
                                                 0,
                                                 sc.GrossTilesInterval,
                                                 sc.NetTilesInterval,
                                                 sc.ObjectiveStopDrop);

            // Writing through OverwriteSpawnData replaces the entry for this tile type instead of
            // adding a second one on every save.
            OverwriteSpawnData(spawnData);

            return; // out of function here.
        }
    }

    //-----------------------------------------------------------------------------------------------------
    //  OverwriteSpawnData
    //-----------------------------------------------------------------------------------------------------
    private void OverwriteSpawnData(SpawnData sd)
    {
        // Replaces the first entry whose Type matches and stops; a type not yet present is
        // appended, so repeated saves of one tile type keep a single entry.
        for (int i = 0; i < LevelEditor.Instance.mThisLevel.SpawnTiles.Count; i++)
        {
            if (LevelEditor.Instance.mThisLevel.SpawnTiles[i].Type == sd.Type)
            {
                LevelEditor.Instance.mThisLevel.SpawnTiles[i] = sd;
                return;
            }
        }

        LevelEditor.Instance.mThisLevel.SpawnTiles.Add (sd);
    }

    //-----------------------------------------------------------------------------------------------------
    //  CreateSpecialTileModule
    //-----------------------------------------------------------------------------------------------------
    private DialogController CreateSpecialTileModule(ObjectiveType type, GameObject container)
    {
        GameTileType gtt = GameUtils.GetGameTileTypeFromObjectiveType(type);

        // An objective type with no matching tile type produces no module, and its slot stays
        // null.
        if (gtt == GameTileType.None)
        {
            return null;
        }

        // The module is created under the slot's container GameObject, and its RectTransform is
        // then given a height of 90.
        SpecialTileSettingsController sc = (SpecialTileSettingsController)DialogManager.Instance.AddModuleOld("SpecialTileSettings", this, container);

        GameObject scObj = sc.gameObject;
        
        RectTransform rt = scObj.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(0f, 90f);

        sc.TileSprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForTileType(gtt));
        sc.TileType = gtt;

        // Existing spawn settings for this tile type seed the module; with none, it starts
        // inactive with every limit and weight at zero.
        SpawnData sd = GameUtils.GetLevelEditorSpawnData(gtt);

        if (sd == null)
        {
            //Set it up as an inactive object.
            sc.Max = 0;
            sc.MaxAtOnce = 0;
            sc.GrossMovesInterval = 0;
            sc.GrossTilesInterval = 0;
            sc.NetTilesInterval = 0;
            sc.Weight = 0;
            sc.Active = false;
        }
        else
        {
            sc.Max = sd.Max;
            sc.MaxAtOnce = sd.MaxAtOnce;
            sc.GrossMovesInterval = sd.GrossInterval;
            sc.GrossTilesInterval = sd.GrossTileInterval;
            sc.NetTilesInterval = sd.NetTileInterval;
            sc.Weight = sd.Weight;
            sc.Active = sd.Active;
        }

        return sc;
    }

    //-----------------------------------------------------------------------------------------------------
    //  AddColorItem
    //-----------------------------------------------------------------------------------------------------
    private void AddColorItem(ObjectiveData data)
    {
        // Each color goal gets its own line module in AddedColorsPanel, and ColorCollectItems
        // keeps it for layout and later removal.
        DebugColorItemController newItem = (DebugColorItemController)DialogManager.Instance.AddModuleOld("DebugColorLineItem", this, AddedColorsPanel);
        ColorCollectItems.Add(newItem);
        newItem.Data = data;
    }

    //-----------------------------------------------------------------------------------------------------
    //  DisplayColorCollectGoals
    //-----------------------------------------------------------------------------------------------------
    private void DisplayColorCollectGoals()
    {
        for (int i = 0; i < ColorCollectItems.Count; i++)
        {
            DebugColorItemController colorItem = ColorCollectItems [i];
            GameObject colorItemObj = colorItem.gameObject;
            RectTransform rect = colorItemObj.GetComponent<RectTransform>();
            // Items stack downward 25 units apart: the third item (i = 2) sits at y = -50.
            rect.anchoredPosition = new Vector2(0f, -25 * i);
        }
    }

    //-----------------------------------------------------------------------------------------------------
    //  RemoveColorObjective
    //-----------------------------------------------------------------------------------------------------
    public void RemoveColorObjective(DebugColorItemController controller)
    {
        // The item and its data are removed from their lists before the module is destroyed, and
        // the relayout then closes the gap in the stack.
        ColorCollectItems.Remove(controller);
        ColorCollectGoals.Remove(controller.Data);

        DialogManager.Instance.RemoveModuleOld(controller, this);

        DisplayColorCollectGoals();
    }

    //-----------------------------------------------------------------------------------------------------
    //  SaveChanges
    //-----------------------------------------------------------------------------------------------------
    public void SaveChanges()
    {
        // Warnings only log; a used slot with an amount of zero or less is still saved.
        if (ObjectiveOne != "None" && ObjectiveOneAmount <= 0)
        {
            Logger.Log("Warning!!! - There is no amount set for objective #1!, 2");
        }
        if (ObjectiveTwo != "None" && ObjectiveTwoAmount <= 0)
        {
            Logger.Log("Warning!!! - There is no amount set for objective #2!, 2");
        }
        if (ObjectiveThree != "None" && ObjectiveThreeAmount <= 0)
        {
            Logger.Log("Warning!!! - There is no amount set for objective #3!, 2");
        }

        // Always writes exactly three entries, one per slot, replacing the level's whole objective
        // list, with the slot's name text passed to ParseEnum even when it is "None".
        List<ObjectiveData> objectives = new List<ObjectiveData>();
        objectives.Add(new ObjectiveData(true, Utils.ParseEnum<ObjectiveType>(ObjectiveOne), ObjectiveOneAmount, GameTileType.None));
        objectives.Add(new ObjectiveData(true, Utils.ParseEnum<ObjectiveType>(ObjectiveTwo), ObjectiveTwoAmount, GameTileType.None));
        objectives.Add(new ObjectiveData(true, Utils.ParseEnum<ObjectiveType>(ObjectiveThree), ObjectiveThreeAmount, GameTileType.None));

        LevelEditor.Instance.mThisLevel.Objectives = objectives;

		// A positive moves limit wins: for example MovesLimit 20 and TimeLimit 60 store Moves 20
		// and Seconds 0, and a Speed level is switched to Normal.
		if (MovesLimit > 0)
		{
			LevelEditor.Instance.mThisLevel.GamePlay.Moves = MovesLimit; 
			LevelEditor.Instance.mThisLevel.GamePlay.Seconds = 0; 
			if (LevelEditor.Instance.mThisLevel.Mode == LevelModeType.Speed)
			{
				LevelEditor.Instance.mThisLevel.Mode = LevelModeType.Normal;
			}
		}
		else
		{
			// With no moves limit the level becomes timed: MovesLimit 0 and TimeLimit 90 store
			// Moves 0, Seconds 90 and Speed mode.
			LevelEditor.Instance.mThisLevel.GamePlay.Moves = 0; 
			LevelEditor.Instance.mThisLevel.GamePlay.Seconds = TimeLimit;
            LevelEditor.Instance.mThisLevel.Mode = LevelModeType.Speed;
		}

		List<int> starGoals = new List<int> ();
		// The leading 0 shifts the list so that star n's goal sits at index n.
		starGoals.Add (0);
		starGoals.Add (Star1Goal);
		starGoals.Add (Star2Goal);
		starGoals.Add (Star3Goal);

		LevelEditor.Instance.mThisLevel.StarGoals = starGoals;

        // Open letter-drop modules are flushed last, so their settings reach the spawn tiles on
        // every save, not only when a module is rebuilt.
        if (mObjectiveOneControl != null)
        {
            SaveObjectiveControlSettings(mObjectiveOneControl);
        }
        if (mObjectiveTwoControl != null)
        {
            SaveObjectiveControlSettings(mObjectiveTwoControl);
        }
        if (mObjectiveThreeControl != null)
        {
            SaveObjectiveControlSettings(mObjectiveThreeControl);
        }
    }

    #endregion

    #region Additional Variables

    public GameObject AddedColorsPanel;
	public GameObject ActiveDropDown;

	public DropDownEnumListController Objective1DropDown;
	public DropDownEnumListController Objective2DropDown;
	public DropDownEnumListController Objective3DropDown;

	/// <summary>
	/// Containers that receive the settings module built for each objective slot.
	/// </summary>
	public GameObject ObjectiveOneControl;
	public GameObject ObjectiveTwoControl;
	public GameObject ObjectiveThreeControl;
	
	#endregion

}
