using System;
using System.Collections.Generic;

/// <summary>
/// Catalogue of the downloadable asset bundles: which bundle holds each asset, and each bundle's current version.
/// </summary>
[Serializable]
public class AssetsData : DataFile
{
    public Dictionary<string, string> Assets;
    public Dictionary<string, int> Bundles;

    public AssetsData()
    {
        Assets = new Dictionary<string, string>();
        Bundles = new Dictionary<string, int>();
    }
}
