/*
 * Adds nothing to Objective beyond a parameterless constructor.
 */
using UnityEngine;

public class TileClearObjective : Objective
{
	public TileClearObjective()
		: base()
	{
	}
}
