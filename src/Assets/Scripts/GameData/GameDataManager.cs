/*
 * Loads chapter data from three sources in order: a copy saved under
 * Application.persistentDataPath, a TextAsset in Resources, and a download from Globals.URL. The
 * constructor makes sure both local directories exist and then loads the chapter list, which holds
 * each chapter's name, version and level count. GetChapter loads chapter files on demand and
 * caches them in _chapters by their Key. It also redownloads a locally saved chapter whose version
 * is older than the one in the list. Parsing walks the parsed dictionaries key by key, so unknown
 * keys are skipped and missing keys leave their fields unset.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

using JsonFx.Json;

using JSON_Object = System.Collections.Generic.Dictionary<string, object>;

namespace GameData {
  public class GameDataManager {
    private const string LIST_FILE_NAME = "ChapterList.json";
    private const string LIST_DIR = "/GameData/Files/JSON/";
    private const string DATA_DIR = "/GameData/Chapters/";
    private const string SERVER_DIR = "Chapters/";

    private ChapterList _chapterList;
    /// <summary>
    /// Parsed chapters are keyed by the Key field inside each chapter file, not by the file name.
    /// </summary>
    private Dictionary<string, ChapterData> _chapters;
    private ChapterData _currentChapter;
    private string _listDirectory;
    private string _chapterDataDirectory;
    private string _url;

    public GameDataManager() {
      // The directories are created up front so that DownloadFile's File.WriteAllText has a folder
      // to write into. _chapterList must exist before LoadChapterList runs, because the parsers
      // fill it in place.
      _url = Globals.URL + SERVER_DIR;
      _listDirectory = Application.persistentDataPath + LIST_DIR;
      _chapterDataDirectory = Application.persistentDataPath + DATA_DIR;

      if (!Directory.Exists(_listDirectory)) {
        Directory.CreateDirectory(_listDirectory);
      }

      if (!Directory.Exists(_chapterDataDirectory)) {
        Directory.CreateDirectory(_chapterDataDirectory);
      }

      _chapters = new Dictionary<string, ChapterData>();
      _chapterList = new ChapterList();
      LoadChapterList();
    }

    public string Version {
      get {
        return _chapterList.Version;
      }
    }

    /// <summary>
    /// Sums LevelCount over every chapter in the list; for example, chapters of 20 and 15 levels
    /// give 35.
    /// </summary>
    public int TotalLevels {
      get {
        int levels = 0;
        foreach (var key in _chapterList.Chapters.Keys) {
          levels += _chapterList.Chapters[key].LevelCount;
        }
        return levels;
      }
    }

    /// <summary>
    /// A saved list takes priority over the bundled one, and the Resources copy is parsed only when
    /// none is saved. Any exception from reading or parsing is caught and logged, leaving the list
    /// with whatever it already held.
    /// </summary>
    public void LoadChapterList() {
      //Fail safe here ... just use what is in resources
      try {
        //if PDP list is available go w/ this version
        if (LoadFromPDP(_listDirectory, LIST_FILE_NAME, new Action<string>(ParseJsonChapterList))) {
          return;
        }

        //last ditch if we have nothing else use what is in resources
        if (LoadFromResource("JsonFiles/", LIST_FILE_NAME, new Action<string>(ParseJsonChapterList))) {
          return;
        }
        Debug.LogWarning("[GameDataManager]: Unable to load Chapter list from resources or PDP");
        return;
      } catch (Exception e) {
        Debug.LogWarning("[GameDataManager]: Error getting Chapter list\n" + e.ToString());
      }
    }

    /// <summary>
    /// Checks the cache first, then persistent storage, then Resources, then the server. Each
    /// successful load is read back from _chapters under the requested name, so the file's Key must
    /// equal that name. When every source fails it falls back to Chapter1, and it returns null if
    /// Chapter1 itself cannot be loaded.
    /// </summary>
    public ChapterData GetChapter(string chapter) {
      //see if we have loaded it
      ChapterData data;
      if (_chapters.TryGetValue(chapter, out data)) {
        return data;
      }

      //next check PDP
      if (LoadFromPDP(_chapterDataDirectory, chapter + ".json", new Action<string>(ParseJsonChapterData))) {
        // Only copies from persistent storage are version checked. If a newer server copy
        // downloads, it replaces the cached entry before that entry is returned.
        VersionCheck(chapter);
        return _chapters[chapter];
      }

      //last ditch if we have nothing else use what is in resources
      if (LoadFromResource(SERVER_DIR, chapter, new Action<string>(ParseJsonChapterData))) {
        return _chapters[chapter];
      }

      //try to pull it from our server
      if (DownloadFile(_url, chapter + ".json")) {
        return _chapters[chapter];
      }

      Debug.LogError("[GameDataManager]: Unable to load " + chapter + " from all sources -- return default");
      return chapter == "Chapter1" ? null : GetChapter("Chapter1");
    }

    /// <summary>
    /// Maps a zero-based level index to its chapter by walking the list's chapters in enumeration
    /// order with running level ranges. With chapters of 20 and 15 levels, level 25 falls in 20..34
    /// and returns the second chapter's name. An index of 35 or more, or a negative one, returns
    /// "Error".
    /// </summary>
    public string ChapterFromLevel(int level) {
      int start = 0;
      int end = 0;
      foreach (var key in _chapterList.Chapters.Keys) {
        end = start + _chapterList.Chapters[key].LevelCount;
        if (start <= level && level < end) {
          var chapter = _chapterList.Chapters[key];
          return chapter.Name;
        }
        start += _chapterList.Chapters[key].LevelCount;
      }
      return "Error";
    }

    /// <summary>
    /// Compares the list's version for a chapter with the loaded chapter's version, both parsed as
    /// integers. If the list's is higher, e.g. 3 against a local 2, the server copy is downloaded,
    /// replacing both the cache entry and the saved file. A missing entry or an unparsable version
    /// only logs a warning and skips the check.
    /// </summary>
    private void VersionCheck(string chapter) {
      ChapterListData listData;
      if (!_chapterList.Chapters.TryGetValue(chapter, out listData)) {
        Debug.LogWarning("[GameDataManager]: Unable to version check " + chapter + " not found in chapter list");
        return;
      }

      ChapterData data;
      if (!_chapters.TryGetValue(chapter, out data)) {
        Debug.LogWarning("[GameDataManager]: Unable to version check " + chapter + " not found in chapter data");
        return;
      }

      int listVersion;
      if (!int.TryParse(listData.Version, out listVersion)) {
        Debug.LogWarning("[GameDataManager]: Unable to version check " + chapter + " could not parse list version: " + listData.Version);
        return;
      }

      int dataVersion;
      if (!int.TryParse(data.Version, out dataVersion)) {
        Debug.LogWarning("[GameDataManager]: Unable to version check " + chapter + " could not parse data version: " + data.Version);
        return;
      }

      if (listVersion > dataVersion) {
        Debug.LogWarning("[GameDataManager]: " + chapter + " needs version updating, downloading server version");
        DownloadFile(_url, chapter + ".json");
      }
    }

    /// <summary>
    /// Fetches url + file, parses it as chapter data and saves the raw text in the chapter
    /// directory under the same file name. Parsing runs before the write, so a parse that throws
    /// leaves the saved file untouched and the method returns false. Errors are logged together
    /// with whatever body was received.
    /// </summary>
    private bool DownloadFile(string url, string file) {
      string errorJson = string.Empty;
      try {
        //get the stream that contains the Json
        var Request = WebRequest.Create(url + file);
        var Response = Request.GetResponse();
        string Json;
        using (var Reader = new StreamReader(Response.GetResponseStream())) {
          Json = Reader.ReadToEnd();
          errorJson = Json;
        }
        ParseJsonChapterData(Json);
        File.WriteAllText(_chapterDataDirectory + file, Json);

        return true;
      } catch (Exception e) {
        Debug.LogWarning("[GameDataManager]: Unable to get server file @" + url + file + "\n" + e.ToString() + "\nJson:" + errorJson);
        return false;
      }
    }

    /// <summary>
    /// Returns false only when the file is absent. Once the file exists, its text is handed to the
    /// parser, and any exception from the parser reaches the caller.
    /// </summary>
    private bool LoadFromPDP(string directory, string file, Action<string> parser) {
      if (!File.Exists(directory + file)) {
        return false;
      }
      var json = File.ReadAllText(directory + file);
      parser(json);

      return true;
    }

    /// <summary>
    /// Works like LoadFromPDP but reads a TextAsset from Resources; a missing asset returns false.
    /// </summary>
    private bool LoadFromResource(string directory, string file, Action<string> parser) {
      var res = Resources.Load<TextAsset>(directory + file);

      if (res == null) {
        return false;
      }

      parser(res.ToString());

      return true;
    }

    /// <summary>
    /// Fills _chapterList from the top-level Version string and Chapters array and ignores all
    /// other keys.
    /// </summary>
    private void ParseJsonChapterList(string json) {
      JSON_Object data = JsonUtil.ParseJson(json);
      foreach (string key in data.Keys) {
        switch (key) {
          case "Version":
            _chapterList.Version = data[key] as string;
            break;
          case "Chapters":
            ParseJsonChapters(data[key]);
            break;
        }
      }
    }

    /// <summary>
    /// Each array element becomes a ChapterListData, and an entry whose Name repeats an earlier one
    /// replaces it. Level counts arrive as strings and are converted with JsonUtil.ParseToInt.
    /// </summary>
    private void ParseJsonChapters(object jsonObject) {
      var nameObjects = jsonObject as object[];
      for (int i = 0; i < nameObjects.Length; ++i) {
        var chapter = new ChapterListData();
        var nameData = nameObjects[i] as JSON_Object;
        foreach (string key in nameData.Keys) {
          switch (key) {
            case "Name":
              chapter.Name = nameData[key] as string;
              break;
            case "Version":
              chapter.Version = nameData[key] as string;
              break;
            case "LevelCount":
              if (!JsonUtil.ParseToInt(nameData[key] as string, out chapter.LevelCount)) {
                Debug.LogWarning("[GameDataManager]: Unable to parse level count for key " + (nameData[key] as string));
              }
              break;
          }
        }

        if (_chapterList.Chapters == null) {
          _chapterList.Chapters = new Dictionary<string, ChapterListData>();
        }

        if (!_chapterList.Chapters.ContainsKey(chapter.Name)) {
          _chapterList.Chapters.Add(chapter.Name, chapter);
        } else {
          _chapterList.Chapters[chapter.Name] = chapter;
        }
      }

    }

    /// <summary>
    /// Builds a new ChapterData from one chapter file and stores it under its Key, replacing any
    /// earlier entry with that Key.
    /// </summary>
    private void ParseJsonChapterData(string json) {
      var data = new ChapterData();
      JSON_Object jsonData = JsonUtil.ParseJson(json);
      foreach (string key in jsonData.Keys) {
        switch (key) {
          case "Version":
            data.Version = jsonData[key] as string;
            break;
          case "Key":
            data.Key = jsonData[key] as string;
            break;
          case "Name":
            data.Name = jsonData[key] as string;
            break;
          case "StartIndex":
            if (!JsonUtil.ParseToInt(jsonData[key] as string, out data.StartIndex)) {
              Debug.LogWarning("[ParseJsonChapterData]: Unable to parse start index, key:" + jsonData[key]);
            }
            break;
          case "EndIndex":
            if (!JsonUtil.ParseToInt(jsonData[key] as string, out data.EndIndex)) {
              Debug.LogWarning("[ParseJsonChapterData]: Unable to parse end index, key:" + jsonData[key]);
            }
            break;
          case "BoardData":
            ParseJsonBoardDataList(data, jsonData[key]);
            break;
          case "MapData":
            ParseJsonMapData(data, jsonData[key]);
            break;
        }
      }

      //only want the highest version in the map
      if (!_chapters.ContainsKey(data.Key)) {
        _chapters.Add(data.Key, null);
      }
      _chapters[data.Key] = data;
    }

    private void ParseJsonBoardDataList(ChapterData data, object jsonObject) {
      // BoardData is always replaced with a new list holding one BoardData per array element, in
      // file order.
      data.BoardData = new List<BoardData>();
      var boardObjects = jsonObject as object[];
      for (int i = 0; i < boardObjects.Length; ++i) {
        ParseJsonBoardData(data.BoardData, boardObjects[i]);
      }
    }

    private void ParseJsonBoardData(List<BoardData> data, object jsonObject) {
      var boardData = new BoardData();
      var boardObject = jsonObject as JSON_Object;
      foreach (string key in boardObject.Keys) {
        switch (key) {
          case "Name":
            boardData.Name = boardObject[key] as string;
            break;
          case "ID":
            if (!JsonUtil.ParseToLong(boardObject[key] as string, out boardData.ID)) {
              Debug.LogWarning("[ParseJsonBoardData]: Unable to parse id: " + (boardObject[key] as string));
            }
            break;
          case "Version":
            if (!JsonUtil.ParseToInt(boardObject[key] as string, out boardData.Version)) {
              Debug.LogWarning("[ParseJsonBoardData]: Unable to parse version: " + (boardObject[key] as string));
            }
            break;
          case "Height":
            if (!JsonUtil.ParseToInt(boardObject[key] as string, out boardData.Height)) {
              Debug.LogWarning("[ParseJsonBoardData]: Unable to parse height: " + (boardObject[key] as string));
            }
            break;
          case "Width":
            if (!JsonUtil.ParseToInt(boardObject[key] as string, out boardData.Width)) {
              Debug.LogWarning("[ParseJsonBoardData]: Unable to parse width: " + (boardObject[key] as string));
            }
            break;
          case "ExcludeBoosters":
            if (!JsonUtil.ParseToInt(boardObject[key] as string, out boardData.ExcludeBoosters)) {
              Debug.LogWarning("[ParseJsonBoardData]: Unable to parse exclude boosters: " + (boardObject[key] as string));
            }
            break;
          case "Theme":
            var theme = boardObject[key] as string;
            //Theme
            for (int i = (int)ThemeType.Standard; i <= (int)ThemeType.Beach; ++i) {
              if (theme == ((ThemeType)i).ToString()) {
                boardData.Theme = (ThemeType)i;
                break;
              }
            }
            break;
          case "Mode":
            var mode = boardObject[key] as string;
            //mode
            for (int i = (int)LevelModeType.Normal; i <= (int)LevelModeType.FillPhrase; ++i) {
              if (mode == ((LevelModeType)i).ToString()) {
                boardData.Mode = (LevelModeType)i;
                break;
              }
            }
            break;
        }
      }
      data.Add(boardData);
    }

    /// <summary>
    /// Writes Map, Environment and HexColor into the chapter's existing MapData object rather than
    /// creating a new one.
    /// </summary>
    private void ParseJsonMapData(ChapterData data, object jsonObject) {
      var mapObject = jsonObject as JSON_Object;
      foreach (string key in mapObject.Keys) {
        switch (key) {
          case "Map":
            data.MapData.Map = mapObject[key] as string;
            break;
          case "Environment":
            data.MapData.Environment = mapObject[key] as string;
            break;
          case "HexColor":
            data.MapData.HexColor = mapObject[key] as string;
            break;
        }
      }
    }
  }
}
