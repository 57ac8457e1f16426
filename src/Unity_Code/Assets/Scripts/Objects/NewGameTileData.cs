using System;

/// <summary>
/// New-schema board cell, bit-packed as GameTileData; GameTileData converts from it.
/// </summary>
[Serializable]
public class NewGameTileData
{
    public int Data;
}
