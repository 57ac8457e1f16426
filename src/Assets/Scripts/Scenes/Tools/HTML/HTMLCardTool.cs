/*
 * A Unity component implementing IHTMLGeneratorObject that holds Inspector-assigned buttons for
 * toggling production, downloading cards, building HTML and pushing images and pages, plus a Text
 * prefab and content container for output.
 */
using Pathfinding.Serialization.JsonFx;
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HTMLCardTool : MonoBehaviour, IHTMLGeneratorObject
{
    [Header("Buttons")]
    [SerializeField] private Button _btnToggleProduction;
    [SerializeField] private Button _btnDownloadCards;
    [SerializeField] private Button _btnBuildHTML;
    [SerializeField] private Button _btnPushImages;
    [SerializeField] private Button _btnPushPages;

    [Header("Output")]
    [SerializeField] Text _htmlOutputTextPrefab;
    [SerializeField] RectTransform _content;

    /// <summary>
    /// Private and without SerializeField, so Unity never fills this array from the Inspector.
    /// </summary>
    Text[] _outputTexts;

    public void RunCoroutine(Queue<string> queue)
    {
    }

    public void SetOutput(string output)
    {
    }
}
