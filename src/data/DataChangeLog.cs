/*
 * Records changes to data files as ChangeDetails entries, each identified by type, version, branch
 * and the Special string. The six-argument LogChange always appends a new entry. The overload
 * taking ChangeDetails instead refreshes the timestamp of a matching entry, so repeated logging of
 * the same key does not grow the list. The lookup methods scan the list linearly and return the
 * first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataChangeLog : DataFile
{
    public List<ChangeDetails> Changes = new List<ChangeDetails>();

    public void LogChange(DataType type, int version, int branch, string special, string name, BuildType fromBuild)
    {
        // Appends without checking for an existing entry, so duplicates are possible through this
        // overload.
        ChangeDetails details = new ChangeDetails(type, version, branch, special ,name, fromBuild);
        Changes.Add(details);
    }

    public void LogChange(ChangeDetails details)
    {
        // A match on Type, Version, Branch and Special keeps the existing entry and only updates
        // its TimeStamp. The Name, Author and Build of the passed details are discarded.
        if (Contains(details.Type, details.Version, details.Branch, details.Special))
        {
            GetChange(details.Type, details.Version, details.Branch, details.Special).TimeStamp = System.DateTime.Now;
        }
        else
        {
            Changes.Add(details);
        }
    }

    public void Clear()
    {
        Changes.Clear();
    }

    public bool ContainsType(DataType type)
    {
        for (int i = 0; i < Changes.Count; i++)
        {
            if (Changes[i].Type == type)
            {
                return true;
            }
        }
        return false;
    } 

    public bool Contains(DataType type, int version, int branch, string special)
    {
        for (int i = 0; i < Changes.Count; i++)
        {
            // Special is compared with string equality, so two null values match each other.
            if (Changes[i].Type == type && Changes[i].Version == version && Changes[i].Branch == branch && Changes[i].Special == special)
            {
                return true;
            }
        }
        return false;
    }  

    public bool Contains(DataType type, string fileName)
    {
        for (int i = 0; i < Changes.Count; i++)
        {
            // Matches on type and Name only, ignoring version and branch.
            if (Changes[i].Type == type && Changes[i].Name == fileName)
            {
                return true;
            }
        }
        return false;
    }
    public ChangeDetails GetChange(DataType type, int version, int branch, string special)
    {
        for (int i = 0; i < Changes.Count; i++)
        {
            if (Changes[i].Type == type && Changes[i].Version == version && Changes[i].Branch == branch && Changes[i].Special == special)
            {
                return Changes[i];
            }
        }
        // A missing entry logs an error and returns null, so callers must check the result.
        Logger.Log("Error: Unable to find Change Type: " + type.ToString(), WELLEZA.LogLevel.Error, LogTag.Default);
        return null;
    }

    public List<ChangeDetails> GetChangesOfType(DataType type)
    {
        // The returned list is new, but its entries are the same objects held in Changes.
        List<ChangeDetails> list = new List<ChangeDetails>();
        for (int i = 0; i < Changes.Count; i++)
        {
            if (Changes[i].Type == type)
            {
                list.Add(Changes[i]);
            }
        }
        return list;
    }
}

[Serializable]
public class ChangeDetails
{
    public DataType Type;
    public int Version;
    public int Branch;
    public string Special;
    public string Name;
    public DateTime TimeStamp;
    public string Author;
    public BuildType Build;

    public ChangeDetails()
    {

    }

    public ChangeDetails(DataType type, int version, int branch, string special, string name, BuildType fromBuild)
    {
        Type = type;
        Version = version;
        Branch = branch;
        Special = special;
        Name = name;
        // The timestamp and author are captured when the entry is constructed; later updates
        // through LogChange change only TimeStamp.
        TimeStamp = System.DateTime.Now;
        Author = GameUtils.EditorUser();
        Build = fromBuild;
    }

}
