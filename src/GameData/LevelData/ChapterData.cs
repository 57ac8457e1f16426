/*
 * Serializable level-layout records: a chapter with its boards and map look, plus hand-written
 * JSON and debug text output. ChapterData.toJson builds the chapter object and embeds each
 * BoardData.ToJson and MapData.toJson. Every scalar, numbers and enums included, is written as a
 * quoted string, so a reader must parse numbers from text. String fields go in as they are, and a
 * null string, such as Key after the default constructor, comes out as empty quotes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GameData
{ 
	[Serializable]
	public class ChapterData
	{
		public string Name;
		public string Key;
		public string Version;
		/// <summary>
		/// Board entries for this chapter, written in list order.
		/// </summary>
		public List<BoardData> BoardData;
		public MapData MapData;
		/// <summary>
		/// StartIndex and EndIndex are both 0 by default; neither is checked against BoardData.
		/// </summary>
		public int StartIndex;
		public int EndIndex;
		
		public ChapterData()
		{
			Name = "Default";
			Version = "0";
			BoardData = new List<BoardData>();
			MapData = new MapData();
			StartIndex = 0;
			EndIndex = 0;
		}
		
		public ChapterData(string name, string key, string version, List<BoardData> boardData, MapData mapdata, int start, int end)
		{
			Name = name;
			Key = key;
			Version = version;
			// The caller's list is stored by reference, so later changes to it appear here.
			BoardData = boardData;
			MapData = mapdata;
			StartIndex = start;
			EndIndex = end;
		}
		
		#region JSON Parsing
		public string toJson()
		{
			// We will have to manually build our json string since we are serializing everything in Levels list
			StringBuilder sb = new StringBuilder();
			sb.Append("{\n");
			sb.Append("\"Version\":\"" + Version + "\",\n");
			sb.Append("\"Key\":\"" + Key + "\",\n");
			sb.Append("\"Name\":\"" + Name + "\",\n");
			// Written quoted, e.g. StartIndex 5 becomes "StartIndex":"5".
			sb.Append("\"StartIndex\":\"" + StartIndex + "\",\n");
			sb.Append("\"EndIndex\":\"" + EndIndex + "\",\n");
			sb.Append("\"BoardData\":[");
			for(int i = 0; i < BoardData.Count; i++)
			{
				// Only the last board leaves out the trailing comma, and an empty list writes [].
				if(i < BoardData.Count - 1)
				{
					sb.Append("\t" + BoardData[i].ToJson() + ",\n");
				}
				else
				{
					sb.Append("\t" + BoardData[i].ToJson() + "\n");
				}
			}
			sb.Append("],\n");
			sb.Append("\"MapData\":" + MapData.toJson() + "\n");
			sb.Append("}");
			
			return sb.ToString();
		}
		#endregion
		
		public override string ToString()
		{
			// MapData is added through its own ToString; boards are left out of this summary.
			return "Chapter Data\n\tKey:" + Key + "\n\tName:" + Name + "\n\tVersion:" + Version + "\n\tStart:" + StartIndex + "\n\tEnd:" + EndIndex + "\n\tMapData:\n" + MapData;
		}
	}
	
	[Serializable]
	public class BoardData
	{
		public string Name;
		/// <summary>
		/// -1 by default, as the unset value.
		/// </summary>
		public long ID;
		public int Version;
		public int Height;
		public int Width;
		
		public ThemeType Theme;
		public LevelModeType Mode;
		/// <summary>
		/// Defaults to 0 and is written as a plain number in quotes.
		/// </summary>
		public int ExcludeBoosters;
		
		public BoardData()
		{
			Name = "Default";
			ID = -1;
			Version = 0;
			// New boards default to 9 by 9.
			Height = 9;
			Width = 9;
			ExcludeBoosters = 0;
		}

		public string ToJson()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("{\n");
			sb.Append("\t\"Name\":\"" + Name + "\",\n");
			sb.Append("\t\"ID\":\"" + ID + "\",\n");
			sb.Append("\t\"Version\":\"" + Version + "\",\n");
			sb.Append("\t\"Height\":\"" + Height + "\",\n");
			sb.Append("\t\"Width\":\"" + Width + "\",\n");
			sb.Append("\t\"ExcludeBoosters\":\"" + ExcludeBoosters + "\",\n");
			// Enums are written by member name through ToString.
			sb.Append("\t\"Theme\":\"" + Theme.ToString() + "\",\n");
			sb.Append("\t\"Mode\":\"" + Mode.ToString() + "\"\n");
			sb.Append("}");
			return sb.ToString();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Board Data\n");
			sb.Append("\tName:" + Name + "\n");
			sb.Append("\tID:" + ID + "\n");
			sb.Append("\tVersion:" + Version + "\n");
			sb.Append("\tHeight:" + Height + " Width:" + Width + "\n");
			sb.Append("\tExcludeBoosters:" + ExcludeBoosters + "\n");
			sb.Append("\tTheme:" + Theme.ToString() + "\n");
			sb.Append("\tMode:" + Mode.ToString());
			return sb.ToString();
		}
	}

	[Serializable]
	public class MapData
	{
		public string Map;
		public string Environment;
		public string HexColor;
		
		public MapData()
		{
			Map = "Default";
			Environment = "Default";
			// Unity's ToHtmlStringRGB gives six hex digits with no leading '#', so the default is
			// "FFFFFF".
			HexColor = UnityEngine.ColorUtility.ToHtmlStringRGB(UnityEngine.Color.white);
		}
		
		public MapData(string map, string envir, string color)
		{
			Map = map;
			Environment = envir;
			HexColor = color;
		}
		
		#region JSON Parsing
		public string toJson()
		{
			// We will have to manually build our json string since we are serializing everything in Levels list
			StringBuilder sb = new StringBuilder();
			sb.Append("{\n");
			sb.Append("\t\"Map\":\"" + Map + "\",\n");
			sb.Append("\t\"Environment\":\"" + Environment + "\",\n");
			// The last property has no trailing comma, so the object is valid JSON when the
			// strings need no escaping.
			sb.Append("\t\"HexColor\":\"" + HexColor + "\"\n");
			sb.Append("}");
			
			return sb.ToString();
		}
		#endregion
		
		public override string ToString()
		{
			return "Map:" + Map + "\nEnvironment:" + Environment + "\nColor:" + HexColor;
		}
	}
}
