/*
 * Builds a two-field JSON object that names a file and says whether it is a manifest or a
 * redirect, then logs it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ManifestUpdateResponse
{
    public string Type;
    public string Name;

    public ManifestUpdateResponse() { }

    public ManifestUpdateResponse(bool manifest, string name)
    {
        // Passing true gives file_type "manifest" and false gives "redirect"; no other value is
        // produced.
        Type = manifest ? "manifest" : "redirect";
        Name = name;
    }

    public string ToJson()
    {
        string json = "{";
        json += "\"file_type\":\"" + Type + "\"";
        json += ",\"name\":\"" + Name + "\"";

        json += "}";

        Logger.Log("Json to pass -- " + json, (int)Logger.eType.Info, LogTag.Default);

        return json;
    }
}
