using System;
using System.Collections.Generic;

/// <summary>
/// DataType.Likes file, held by Game.
/// </summary>
[Serializable]
public class LikesData : DataFile
{
    public Dictionary<string, int> Likes = new Dictionary<string, int>();
}
