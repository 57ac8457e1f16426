public enum BoostType
{
	Normal = 0, // a plain tile; named first so that its name (tile sprites Red_Normal...) is Normal
	None = Normal,
	Horz = 2,
	Vert = 3,
	Cross = 4,
	Bomb = 5,
	ColorPurge = 6,
	Letter = 7,
	VShape = 8,
	WaterDrag = 9,
	Guess = 10,
	EMPTY = 31,
}
