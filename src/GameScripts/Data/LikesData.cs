using System;

/// <summary>
/// DataType.Likes file, held by Game.
/// </summary>
[Serializable]
public class LikesData : DataFile
{
}
