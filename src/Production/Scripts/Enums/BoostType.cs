public enum BoostType
{
	None = 0,
	Normal = 1,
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
