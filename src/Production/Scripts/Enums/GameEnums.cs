/// <summary>
/// Shared enumerations for the game's tiles, matches, objectives, dialogs, tweens, purchases,
/// retention, telemetry and signals. Most are plain sequential codes, but several carry arithmetic
/// meaning: bit flags, grouped numbering, ordered tiers and spaced sort bands, noted where they
/// occur. Some enums share member names but not numbers, so a value cast from one to the other
/// lands on a different name.
/// </summary>
public enum DialogType
{
	UI = 0,
	Alert = 1,
	Module = 2,
	Tutorial = 3,
}

/// <summary>
/// Colored members are numbered in blocks of four per color: (value − 1) / 4 gives the color block
/// and (value − 1) % 4 gives 0 Normal, 1 Horizontal, 2 Vertical, leaving 4, 8 and so on up to 24
/// unused. PinkVertical 11 gives block 2, variant 2. Non-color members run on from 25 without gaps.
/// </summary>
public enum DispenseType
{
	None = 0,
	BlueNormal = 1,
	BlueHorizontal = 2,
	BlueVertical = 3,
	GreenNormal = 5,
	GreenHorizontal = 6,
	GreenVertical = 7,
	PinkNormal = 9,
	PinkHorizontal = 10,
	PinkVertical = 11,
	PurpleNormal = 13,
	PurpleHorizontal = 14,
	PurpleVertical = 15,
	RedNormal = 17,
	RedHorizontal = 18,
	RedVertical = 19,
	YellowNormal = 21,
	YellowHorizontal = 22,
	YellowVertical = 23,
	Butterfly = 25,
	Lilly = 26,
	Sunflower = 27,
	Water = 28,
	SnowBall = 29,
	SnowMan = 30,
	Cactus = 31,
	Acorn = 32,
	SeaShell = 33,
	Blossom = 34,
	Wild = 35,
}

public enum DistributionListType
{
	Color = 0,
	Drop = 1,
	Strong = 2,
	Fill = 3,
	Bad = 4,
}

/// <summary>
/// None is 0, so a field of this type left unassigned reads as None.
/// </summary>
public enum EaseFunctionType
{
	None = 0,
	Quadratic = 1,
	Cubic = 2,
	Quartic = 3,
	Quintic = 4,
	Exponential = 5,
	Circular = 6,
	Sine = 7,
	OverAndBack = 8,
	Elastic = 9,
	Bouncy = 10,
}

public enum EaseMode
{
	In = 0,
	Out = 1,
	InOut = 2,
}

/// <summary>
/// Values step by 90 in the order Top, Left, Bottom, Right, so (value + 90) % 360 yields the next
/// member, and Right 270 wraps to Top 0.
/// </summary>
public enum EdgeOrientation
{
	Top = 0,
	Left = 90,
	Bottom = 180,
	Right = 270,
}

/// <summary>
/// Outer corners and straight edges take 0 to 7; each inner-corner kind then gets a block of four
/// variants starting at 8 + 4k, with k being 0 UpperLeft, 1 UpperRight, 2 LowerLeft, 3 LowerRight,
/// so LowerLeftInnerCorner2 is 8 + 4×2 + 2 = 18. Outer corners list UpperRight before UpperLeft,
/// the reverse of the inner blocks.
/// </summary>
public enum EdgeType
{
	UpperRightOuterCorner = 0,
	UpperLeftOuterCorner = 1,
	LowerRightOuterCorner = 2,
	LowerLeftOuterCorner = 3,
	Top = 4,
	Bottom = 5,
	Right = 6,
	Left = 7,
	UpperLeftInnerCorner0 = 8,
	UpperLeftInnerCorner1 = 9,
	UpperLeftInnerCorner2 = 10,
	UpperLeftInnerCorner3 = 11,
	UpperRightInnerCorner0 = 12,
	UpperRightInnerCorner1 = 13,
	UpperRightInnerCorner2 = 14,
	UpperRightInnerCorner3 = 15,
	LowerLeftInnerCorner0 = 16,
	LowerLeftInnerCorner1 = 17,
	LowerLeftInnerCorner2 = 18,
	LowerLeftInnerCorner3 = 19,
	LowerRightInnerCorner0 = 20,
	LowerRightInnerCorner1 = 21,
	LowerRightInnerCorner2 = 22,
	LowerRightInnerCorner3 = 23,
	Center = 24,
	None = 25,
}

public enum EpisodeType
{
	Completion = 0,
	Marathon = 1,
	Star = 2,
}

public enum FailType
{
	None = 0,
	OutOfMoves = 1,
	OutOfTime = 2,
	FailedSolve = 3,
	NoShufflePossibilities = 4,
	QuitEarly = 5,
	Restart = 6,
	Other = 7,
}

/// <summary>
/// On shares 1 with OnlyFavorites and Off shares 0 with All, so each pair is one value and
/// comparisons cannot tell the names apart.
/// </summary>
public enum FavoriteFilter
{
	All = 0,
	OnlyFavorites = 1,
	OnlyNotFavorites = 2,
	On = 1,
	Off = 0,
}

public enum GUIDType
{
	StoreItemType = 0,
	PowerUpType = 1,
	InventoryItemType = 2,
	UnlockType = 3,
	AchievementType = 4,
	LifeType = 5,
	PremiumCurrencyType = 6,
	StandardCurrencyType = 7,
	LevelType = 8,
	AreaType = 9,
	QuoteType = 10,
	Tutorial = 11,
}

/// <summary>
/// Difficult is 2 here but 1 in LevelModeType, so casting one enum to the other by value does not
/// keep the name.
/// </summary>
public enum GamePlayMode
{
	Moves = 0,
	Time = 1,
	Difficult = 2,
}

public enum GameState
{
	Map = 0,
	Intro = 1,
	Level = 2,
	ChapterNavigator = 3,
	Transition = 4,
	Episode = 5,
	Event = 6,
}

public enum GameTileDestructionType
{
	None = 0,
	Match = 1,
	VerticalLine = 2,
	HorizontalLine = 3,
	Bomb = 4,
	Butterfly = 5,
	Cactus = 6,
}

public enum GameTileType
{
	None = 0,
	Blue = 1,
	Orange = 2,
	Purple = 3,
	Green = 4,
	Red = 5,
	Pink = 6,
	Yellow = 7,
	Teal = 8,
	Lavendar = 9,
	White = 10,
	Black = 11,
	Box = 12,
	ColorPurge = 13,
	Item = 14,
	ItemStrong = 15,
	SeedDrop = 16,
	/// <summary>
	/// The three stack levels are consecutive, so level n is Stackable1 + n − 1; level 3 gives 17 +
	/// 2 = 19.
	/// </summary>
	Stackable1 = 17,
	Stackable2 = 18,
	Stackable3 = 19,
	Water = 20,
	LineClear = 21,
	ColorLetter = 22,
	Guess = 23,
	Snowball = 24,
	Cactus = 25,
	Blossom = 26,
	Wild = 27,
	/// <summary>
	/// Sits well above Wild 27; 63 is the largest number that fits in six bits.
	/// </summary>
	GameTileLimit = 63,
}

public enum GuessHudMode
{
	Guess = 0,
	Peek = 1,
	Solve = 2,
}

public enum ItemSource
{
	Unknown = 0,
	Purchased = 1,
	Initial = 2,
	Tutorial = 3,
	TimedInterval = 4,
	SliceCompletion = 5,
	PieCompletion = 6,
	Quest = 7,
	FBLogin = 8,
	Retention = 9,
}

public enum ItemType
{
	Ball = 0,
	Bone = 1,
}

public enum JustInTime
{
	None = 0,
	Cross = 1,
	Bomb = 2,
	Purge = 3,
	UnlockSolve = 4,
	LowMoves = 5,
	IceDamage = 6,
	CherryBoostDamage = 7,
	SnowballFall = 8,
}

public enum LessonType
{
	None = 0,
	Line = 1,
	Cross = 2,
	Bomb = 3,
	Purge = 4,
	Rock = 5,
	Vine = 6,
	Ice = 7,
	Clay = 8,
	Thorn = 9,
	Dispenser = 10,
	Acorn = 11,
	Shell = 12,
	Consumer = 13,
	CherryBlossom = 14,
	Cactus = 15,
	Snowman = 16,
	Firefly = 17,
}

public enum LevelModeType
{
	Normal = 0,
	Difficult = 1,
	Speed = 2,
	FillPhrase = 3,
}

public enum LevelSource
{
	Normal = 0,
	Episode = 1,
	Editor = 2,
	Event = 3,
}

/// <summary>
/// Held in SliceSaveData.Theme; a default-constructed slice holds None 0.
/// </summary>
public enum LifeFocusType
{
	None = 0,
	Wellness = 1,
	Nature = 2,
	Spirituality = 3,
	Creativity = 4,
	Love = 5,
	Knowledge = 6,
	Event = 7,
	SpecialEvent = 8,
}

public enum LogTag
{
	Default = 0,
	Server = 1,
	Cascade = 2,
	Interactions = 3,
	FileLoading = 4,
	Dialogs = 5,
	Map = 6,
	Data = 7,
	SaveData = 8,
	Progress = 9,
	AssetBundles = 10,
	Tutorials = 11,
	Store = 12,
	Grid = 13,
	Audio = 14,
	ThirdParty = 15,
	AutoPlayer = 16,
	Amazon = 17,
	Episodes = 18,
	Social = 19,
	Init = 20,
	Notifications = 21,
}

public enum LoginState
{
	None = 0,
	Unconnected = 1,
	UnconnectedBreak = 2,
	Connected = 3,
}

public enum LoginType
{
	NONE = 0,
	NEW = 1,
	DEVICE = 2,
	FB = 3,
	NEW_FB = 4,
}

public enum ManifestSaveType
{
	Error = 0,
	Manifest = 1,
	Redirect = 2,
	SubManifest = 3,
}

/// <summary>
/// Stages chain: each member's target is the next member's source, Dev to Test, Test to Staging,
/// Staging to Live.
/// </summary>
public enum ManifestTransferType
{
	DevToTest = 0,
	TestToStaging = 1,
	StagingToLive = 2,
}

public enum MapMarkerType
{
	Level = 0,
	Intro = 1,
	Gift = 2,
	Progress = 3,
	Portal = 4,
	Episode = 5,
	EpisodeReward = 6,
}

/// <summary>
/// Values follow declaration order, not match size: None is 20 and FiveL comes after it at 21.
/// </summary>
public enum MatchType
{
	VThree = 0,
	HThree = 1,
	VFour = 2,
	HFour = 3,
	VFive = 4,
	HFive = 5,
	HSix = 6,
	HSeven = 7,
	HEight = 8,
	HNine = 9,
	VSix = 10,
	VSeven = 11,
	VEight = 12,
	VNine = 13,
	BoxFour = 14,
	ShapeL = 15,
	FiveT = 16,
	Special = 17,
	VertT = 18,
	HorzT = 19,
	None = 20,
	FiveL = 21,
}

public enum MoreInfoType
{
	None = 0,
	Twitter = 1,
	Wiki = 2,
}

/// <summary>
/// Default is 7, after the timed members, not 0; an unassigned field of this type reads as
/// NextLife.
/// </summary>
public enum NotificationType
{
	NextLife = 0,
	LivesFull = 1,
	ComeBack = 2,
	InfLives15Min = 3,
	InfLives30Min = 4,
	InfLives1Hour = 5,
	InfLives2Hour = 6,
	Default = 7,
}

public enum ObjectiveType
{
	None = 0,
	CollectBlue = 1,
	CollectGreen = 2,
	CollectRed = 3,
	CollectPurple = 4,
	CollectPink = 5,
	CollectYellow = 6,
	ClearRocks = 7,
	BreakVines = 8,
	ClearThorns = 9,
	OpenEggs = 10,
	DropLetter = 11,
	StrongDropLetter = 12,
	GrowFlowers = 13,
	DropSeeds = 14,
	SpreadJam = 15,
	EarnStars = 16,
	CompletePhrase = 17,
	Moves = 18,
	Snowball = 19,
	Frozen = 20,
	Cactus = 21,
	Clay = 22,
	FireFly = 23,
	Blossom = 24,
}

public enum PhraseTag
{
	Courage = 0,
	Love = 1,
	Life = 2,
	Aha = 3,
	Spirituality = 4,
	Balance = 5,
	Connecting = 6,
	Health = 7,
	Inspiration = 8,
	Happiness = 9,
	AgingWell = 10,
	Hope = 11,
}

/// <summary>
/// Names are lowercase, so ToString yields small, normal or large exactly as written.
/// </summary>
public enum PictureSize
{
	small = 0,
	normal = 1,
	large = 2,
}

public enum PlayerTrackType
{
	None = 0,
	Default = 1,
	Whale = 2,
	SpentOnce = 3,
}

public enum PowerUpType
{
	None = 0,
	PowerBreak = 1,
	PowerSwap = 2,
	PowerStar = 3,
	PowerDrag = 4,
	SolvePowerHint = 5,
	PGPurge = 6,
	PGStar = 7,
	PGBomb = 8,
	PGLineClear = 9,
	/// <summary>
	/// Equals the number of members before it, 0 through 9, so it can size an array indexed by
	/// power-up value.
	/// </summary>
	Count = 10,
}

/// <summary>
/// Priority rises with the value, Low 0 &lt; Normal 1 &lt; High 2.
/// </summary>
public enum PriorityType
{
	Low = 0,
	Normal = 1,
	High = 2,
}

/// <summary>
/// Members are distinct bits, so they combine with |: PreRequest | WillRetry is 6, and a single
/// flag is tested with &amp; against its bit.
/// </summary>
public enum PurchaseRequestFlags
{
	None = 0,
	FromRedServer = 1,
	PreRequest = 2,
	WillRetry = 4,
}

/// <summary>
/// Success is not 0: an unassigned field of this type reads as PurchasingUnavailable.
/// </summary>
public enum PurchaseRequestResult
{
	PurchasingUnavailable = 0,
	ExistingPurchasePending = 1,
	ProductUnavailable = 2,
	SignatureInvalid = 3,
	UserCancelled = 4,
	PaymentDeclined = 5,
	Unknown = 6,
	DifferentPurchaseInProgress = 7,
	UnableToFindProduct = 8,
	Success = 8,
	NotNeeded = 9,
	NetworkUnavailable = 10,
}

public enum QuoteSort
{
	Level = 0,
	Favorite = 1,
	Likes = 2,
	Chapter = 3,
	Type = 4,
}

/// <summary>
/// Numbering differs from PowerUpType: PGPurge is 15 here but 6 there, and RCRID 6 is PowerUpStar.
/// Values from 19 to 40 continue without gaps.
/// </summary>
public enum RCRID
{
	None = 0,
	Life = 1,
	Gem = 2,
	Star = 3,
	PowerUpBreak = 4,
	PowerUpSwap = 5,
	PowerUpStar = 6,
	PowerUpDrag = 7,
	PowerUpGuess = 8,
	Currency = 9,
	Move = 10,
	SolveContinue = 11,
	Time = 12,
	InfiniteLifeHours = 13,
	SolvePowerUpHint = 14,
	PGPurge = 15,
	PGStar = 16,
	PGBomb = 17,
	PGLineClear = 18,
	NewId19 = 19,
	NewId20 = 20,
	NewId21 = 21,
	NewId22 = 22,
	NewId23 = 23,
	NewId24 = 24,
	NewId25 = 25,
	NewId26 = 26,
	NewId27 = 27,
	NewId28 = 28,
	NewId29 = 29,
	NewId30 = 30,
	NewId31 = 31,
	NewId32 = 32,
	NewId33 = 33,
	NewId34 = 34,
	NewId35 = 35,
	NewId36 = 36,
	NewId37 = 37,
	NewId38 = 38,
	NewId39 = 39,
	NewId40 = 40,
}

public enum RateResponse
{
	None = 0,
	Yes = 1,
	No = 2,
	Later = 3,
	Never = 4,
}

public enum RedTweenType
{
	Wait = 0,
	MoveTo = 1,
	LocalMoveTo = 2,
	MoveBy = 3,
	LocalMoveBy = 4,
	MoveToModifier = 5,
	ScaleTo = 6,
	ScaleFrom = 7,
	RotateTo = 8,
	RotateBy = 9,
	Function = 10,
	UIMoveBy = 11,
	UIMoveTo = 12,
	UIFadeTo = 13,
}

public enum ResourceType
{
	PrefabResource = 0,
	SpriteResource = 1,
	MaterialResource = 2,
}

public enum RetentionAction
{
	None = 0,
	StreakLostUncollectedItem = 1,
	StreakLostOffline = 2,
	StreakLostMissedDay = 3,
	ContinueStreak = 4,
}

/// <summary>
/// Sizes rise with the value from Tiny 1 to Gigantic 6, so numeric comparison orders them, with
/// None 0 below all.
/// </summary>
public enum RetentionGiftSize
{
	None = 0,
	Tiny = 1,
	Small = 2,
	Medium = 3,
	Large = 4,
	Huge = 5,
	Gigantic = 6,
}

public enum RetentionSystemType
{
	Normal = 0,
	Inactive = 1,
	Cycling = 2,
	System4 = 3,
	System5 = 4,
	System6 = 5,
}

public enum RewardType
{
	FreeGuess = 0,
	FreeLetter = 1,
	ColorLetter = 2,
	LetterItem = 3,
	Butterfly = 4,
	Acorn = 5,
	Flower = 6,
}

public enum ScreenType
{
	iPad = 0,
	iPhone = 1,
}

/// <summary>
/// Numbered opposite to ServerType: Dev is 0 here while Production is 0 there, so a value cast
/// between them swaps environment.
/// </summary>
public enum ServerBucket
{
	Dev = 0,
	Prod = 1,
}

public enum ServerType
{
	Production = 0,
	Development = 1,
}

/// <summary>
/// Numbered differently from SocialPlatform: Facebook is 0 here and 1 there, and Twitter 1 here is
/// Facebook there.
/// </summary>
public enum ShareButtonType
{
	Facebook = 0,
	Twitter = 1,
	Instagram = 2,
	Pinterest = 3,
	Other = 4,
	Android = 5,
}

/// <summary>
/// Values are explicit and run without gaps from 0 to 84, giving 85 members.
/// </summary>
public enum SigType
{
	EndAction = 0,
	Boost = 1,
	TileCleared = 2,
	TileSelect = 3,
	EvaluationComplete = 4,
	TileActionsFinished = 5,
	Score = 6,
	ObjectiveComplete = 7,
	LoseConditionMet = 8,
	WinConditionMet = 9,
	StarReached = 10,
	HoldingDown = 11,
	Release = 12,
	Hover = 13,
	Move = 14,
	MistakeMove = 15,
	TouchDown = 16,
	Swipe = 17,
	Click = 18,
	Skip = 19,
	WaitComplete = 20,
	ClearObstacle = 21,
	AddObstacle = 22,
	DebugLevelSelected = 23,
	DebugLevelRemoved = 24,
	DebugLevelEdit = 25,
	RemoveColorLineItem = 26,
	ToggleEditMode = 27,
	Pinch = 28,
	SetInputField = 29,
	NoMoves = 30,
	EndGame = 31,
	LevelReady = 32,
	StartLevel = 33,
	LetterCollected = 34,
	TileCollected = 35,
	LetterGuess = 36,
	GuessButtonFull = 37,
	LivesAdded = 38,
	StartCascade = 39,
	EditorQuoteSelected = 40,
	UniqueLetterToggle = 41,
	LevelThumbnailSelect = 42,
	RefreshMapScene = 43,
	BoardSettled = 44,
	MapLoaded = 45,
	DialogTerminated = 46,
	BoardClear = 47,
	QuoteClear = 48,
	GuessClear = 49,
	MoveResolveComplete = 50,
	MatchGroup = 51,
	UseBooster = 52,
	EndBooster = 53,
	Swap = 54,
	FiveFingerTouch = 55,
	FourFingerTouch = 56,
	LevelComplete = 57,
	Match3ObjectivesMet = 58,
	SolvePhraseSelected = 59,
	MapShowcaseHardLevel = 60,
	MapShowcaseSpeedLevel = 61,
	GuessHudEntered = 62,
	GoalMarkerSelected = 63,
	RemainingMovesCompleted = 64,
	JustInTimeTutorial = 65,
	SharedQuote = 66,
	LowMoves = 67,
	LowTime = 68,
	AssetBundleTimeout = 69,
	PauseMenuExited = 70,
	IceDamage = 71,
	SnowballFallOff = 72,
	BackButton = 73,
	ActionsClear = 74,
	CherryBoosted = 75,
	InitailizationComplete = 76,
	EpisodeRefresh = 77,
	DialogEntered = 78,
	SolveHudEntered = 79,
	LevelContinueDialogEntered = 80,
	LevelCompleteDialogEntered = 81,
	PreGameDialogEntered = 82,
	LevelEndSequenceComplete = 83,
	MapSettleOnMarker = 84,
}

public enum SmokeActionType
{
	Evaluation = 0,
	Action = 1,
	Error = 2,
}

public enum SocialPlatform
{
	Unknown = 0,
	Facebook = 1,
	Twitter = 2,
	Pinterest = 3,
	Instagram = 4,
	Other = 5,
}

public enum SpecialOfferPromptTime
{
	Never = 0,
	FirstLoad = 1,
	AfterWin = 2,
	OnForeground = 3,
}

public enum SpendPath
{
	None = 0,
	LevelOutOfMoves = 1,
	BuyAGuess = 2,
	BuyAnotherSolve = 3,
	OutOfBoosters = 4,
	OutOfLivesMap = 5,
	OutOfLivesGame = 6,
	UnlockChapter = 7,
	PlainGemStore = 8,
	UnlockLevel = 9,
	Debug = 10,
}

/// <summary>
/// Bands sit 100 apart except GamePlayMessaging, 50 above ForegroundEffects and 50 below
/// TransitionalEffects; an offset added to a band stays under the next band only while smaller than
/// that gap, e.g. GameTiles 400 + 99 = 499 &lt; 500.
/// </summary>
public enum SpriteOrderGroup
{
	BackgroundEnvironment = 0,
	BackgroundEffects = 100,
	GameBoard = 200,
	BehindGameTiles = 300,
	GameTiles = 400,
	OverGameTiles = 500,
	ForegroundEnvironment = 600,
	PhraseObjects = 700,
	ForegroundEffects = 800,
	GamePlayMessaging = 850,
	TransitionalEffects = 900,
}

/// <summary>
/// Each member is one bit, pairing a trait with its negation in adjacent bits; Spender | Facebook
/// is 257. Without a Flags attribute, ToString of such a combination gives the number rather than
/// names.
/// </summary>
public enum SubscriptionTopic
{
	Spender = 1,
	NonSpender = 2,
	QuoteShared = 4,
	NonQuoteShared = 8,
	GameFinished = 16,
	NonGameFinished = 32,
	EventPlayer = 64,
	NonEventPlayer = 128,
	Facebook = 256,
	NonFacebook = 512,
}

public enum TelemetryType
{
	Move = 0,
	CollectTile = 1,
	Guess = 2,
	Match = 3,
	FillLetter = 4,
	GuessLetter = 5,
	CollectColorLetter = 6,
	CollectLetterItem = 7,
	UnlockLetter = 8,
	FillGuessButton = 9,
	UseGuess = 10,
	StartLevel = 11,
	LevelSuccess = 12,
	LevelFail = 13,
	UsePowerup = 14,
	EarnBonusTile = 15,
	BuyItem = 16,
	OpenStore = 17,
	TimeOnScreen = 18,
	GamePause = 19,
	SpendGems = 20,
	GainedGems = 21,
	GainedReward = 22,
	RMT = 23,
	BrowseGemStore = 24,
	BrowseGemItem = 25,
	FirstPlay = 26,
	FirstLaunchDate = 27,
	SocialLogin = 28,
	ShareQuote = 29,
	FavoriteQuote = 30,
	ViewQuoteBrowser = 31,
	RewardTrack = 32,
	DevBuild = 33,
	AllowNotifications = 34,
	NotificationOpened = 35,
	ABTest = 36,
	RetStreakBreak = 37,
	FirstLoginDay = 38,
	RateApp = 39,
	CrashReport = 40,
}

public enum ThemeType
{
	Standard = 0,
	Park = 1,
	Beach = 2,
}

public enum TileGroupType
{
	None = 0,
	KoiPond = 1,
	Garden = 2,
	Volcano = 3,
}

public enum TileState
{
	Rest = 0,
	Active = 1,
	Moving = 2,
}

/// <summary>
/// Bins rise with the value from Short 0 to VeryLong 3, so numeric order matches their order here.
/// </summary>
public enum TimeSpentBin
{
	Short = 0,
	Medium = 1,
	Long = 2,
	VeryLong = 3,
}

public enum TweenClipType
{
	MoveTo = 0,
	LocalMoveTo = 1,
	ScaleTo = 2,
	RotateTo = 3,
	Hold = 4,
	Update = 5,
	LateUpdate = 6,
	Shake = 7,
}

public enum TweenLoopType
{
	None = 0,
	PingPong = 1,
	Loop = 2,
}

public enum TypeSetterStyle
{
	LetterCard = 0,
	SimpleLetter = 1,
	SimpleTextBox = 2,
	LetterTile = 3,
}

public enum VFXSpace
{
	Local = 0,
	World = 1,
}
