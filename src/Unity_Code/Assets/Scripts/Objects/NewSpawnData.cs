using System;

/// <summary>
/// New-schema spawner entry, bit-packed as SpawnData (Tile, Drop); SpawnData converts from it.
/// </summary>
[Serializable]
public class NewSpawnData {

    public int Tile;
    public int Drop;
}
