/*
 * Index of chapters keyed by string, with a version, that can be written as JSON or as debug text.
 * ToJson writes the chapters as an array, in the dictionary's enumeration order. Each entry has
 * its Name, Version and LevelCount as quoted strings, and the dictionary keys are not written.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GameData 
{
	public class ChapterList
	{
		public string Version;
		/// <summary>
		/// The keys are used only for lookup; the output takes each entry's own Name.
		/// </summary>
		public Dictionary<string, ChapterListData> Chapters;
		
		public ChapterList()
		{
			Version = "0";
			Chapters = new Dictionary<string, ChapterListData>();
		}
		
		#region JSON Parsing
		public string ToJson()
		{
			// We will have to manually build our json string since we are serializing everything
			StringBuilder sb = new StringBuilder();
			sb.Append("{\n");
			sb.Append("\"Version\":\"" + Version + "\",\n");
			sb.Append("\"Chapters\":[\n");
			// Counts entries so that only the last object leaves out its trailing comma; an empty
			// dictionary writes an empty array.
			int i = 0;
			foreach(string key in Chapters.Keys)
			{
				sb.Append("\t{\n");
				sb.Append("\t\t\"Name\":\"" + Chapters[key].Name + "\",\n");
				sb.Append("\t\t\"Version\":\"" + Chapters[key].Version + "\",\n");
				sb.Append("\t\t\"LevelCount\":\"" + Chapters[key].LevelCount + "\"\n");
				if(i != Chapters.Count - 1)
				{
					sb.Append("\t},\n");
				}
				else
				{
					sb.Append("\t}\n");
				}
				i++;
			}
			
			sb.Append("]\n");
			sb.Append("}");
			
			return sb.ToString();
		}
		#endregion
		
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("ChapterList\n");
			sb.Append("\tVersion:" + Version + "\n");
			foreach(string key in Chapters.Keys)
			{
				// One line per chapter, indented under the version line.
				sb.Append("\t\tName:" + Chapters[key].Name + " Version:" + Chapters[key].Version + " LevelCount:" + Chapters[key].LevelCount + "\n");
			}

			return sb.ToString();
		}
	}
}
