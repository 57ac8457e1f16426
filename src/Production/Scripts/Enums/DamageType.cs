/// <summary>
/// Classes a hit in three kinds; default(DamageType) is Direct, value zero.
/// </summary>
public enum DamageType
{
	Direct = 0,
	Adjacent = 1,
	Boost = 2,
}
