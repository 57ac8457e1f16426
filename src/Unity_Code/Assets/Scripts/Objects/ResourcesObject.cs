/*
 * Registers loadable resources by name in separate dictionaries for materials, sprites and
 * objects; each entry gives a file name, an area range and pooling settings. Initialize must run
 * before use, since the dictionaries start null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ResourcesData : DataFile
{
    public Dictionary<string, ResourceData> mMaterials;
    public Dictionary<string, ResourceData> mSprites;
    public Dictionary<string, ResourceData> mObjects;

    public ResourcesData()
    {
    }

    public void Initialize()
    {
        mMaterials = new Dictionary<string, ResourceData>();
        mSprites = new Dictionary<string, ResourceData>();
        mObjects = new Dictionary<string, ResourceData>();
    }
}

[Serializable]
public class ResourceData
{

    public string Name;
    public string FileName;
    public int FromArea;
    public int ToArea;
    public bool Pool;//Early loaded and always available to areas
    public int PoolCount;

    public ResourceData() { }

    /// <summary>
    /// A named resource defaults to a file of the same name, areas 0 to 1000, no pooling and a pool
    /// count of 0.
    /// </summary>
    public ResourceData(string name)
    {
        Name = name;
        FileName = name;
        FromArea = 0;
        ToArea = 1000;
        Pool = false;
        PoolCount = 0;
    }
}
