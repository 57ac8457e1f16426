/// <summary>
/// Letters A to Z take values 1 to 26; Wild is 27 and EMPTY is 32.
/// </summary>
public enum LetterType
{
	None = 0,
	A, B, C, D, E, F, G, H, I, J, K, L, M,
	N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Wild,
	Comma,
	Period,
	Dash,
	Apostrophe,
	EMPTY,
}
