/*
 * Holds one friend's account data: name, profile image URLs and JPG image bytes keyed by picture
 * size name, and scores keyed by level number as text. The Add methods overwrite existing keys.
 * The Get methods return null, or -1 for scores, when a key is missing. CompareValues merges
 * another copy of the same friend's name and URLs into this instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FacebookFriend
{
  public string AccountID;
  public string Name;
  public int HighLevel;
  /// <summary>
  /// Images are kept as encoded bytes and decoded into a new texture on each GetTexture call.
  /// </summary>
  public Dictionary<string, byte[]> ProfileImagesBytes;
  public Dictionary<string, string> ImageURLs;
  public Dictionary<string, int> LevelScores;

  public FacebookFriend( string i_id, string i_name )
  {
    ProfileImagesBytes = new Dictionary<string, byte[]>();
    LevelScores = new Dictionary<string, int>();
    ImageURLs = new Dictionary<string, string>();
    HighLevel = 0;

    AccountID = i_id;
    Name = i_name;
  }

  public void AddTexture(PictureSize i_size, Texture2D i_texture)
  {
    // The key is the size's enum name, so each size holds at most one image, and a repeat replaces
    // it.
    if ( ProfileImagesBytes.ContainsKey( i_size.ToString() ) )
    {
      ProfileImagesBytes[i_size.ToString()] = i_texture.EncodeToJPG();
    }
    else
    {
      ProfileImagesBytes.Add( i_size.ToString(), i_texture.EncodeToJPG() );
    }
  }

  public string GetUrl( PictureSize i_size )
  {
    if ( !ImageURLs.ContainsKey( i_size.ToString() ) )
    {
      return null;
    }

    return ImageURLs[i_size.ToString()];
  }

  public void AddUrl( PictureSize i_size, string i_url)
  {
    if ( ImageURLs.ContainsKey( i_size.ToString() ) )
    {
      ImageURLs[i_size.ToString()] = i_url;
    }
    else
    {
      ImageURLs.Add( i_size.ToString(), i_url );
    }
  }

  public Texture2D GetTexture( PictureSize i_size )
  {
    if ( !ProfileImagesBytes.ContainsKey( i_size.ToString() ) )
    {
      return null;
    }

    // The 200 by 200 size is only a starting size, because LoadImage resizes the texture to the
    // decoded image; undecodable bytes yield null.
    Texture2D texture = new Texture2D( 200, 200);
    if ( !texture.LoadImage( ProfileImagesBytes[i_size.ToString()] ) )
    {
      return null;
    }

    return texture;
  }

  public void AddLevelScore( int i_level, int i_score )
  {
    if ( LevelScores.ContainsKey( i_level.ToString() ) )
    {
      LevelScores[i_level.ToString()] = i_score;
    }
    else
    {
      LevelScores.Add( i_level.ToString(), i_score );
    }
  }

  public int GetLevelScore( int i_level )
  {
    if ( !LevelScores.ContainsKey( i_level.ToString() ) )
    {
      // -1 marks a level with no recorded score.
      return -1;
    }

    return LevelScores[i_level.ToString()];
  }

  public void CompareValues( FacebookFriend i_other )
  {
    if ( Name != i_other.Name )
    {
      Name = i_other.Name;
    }

    // With no URLs here yet, the other instance's dictionary is taken by reference, so both
    // objects then share it.
    if ( ImageURLs.Count == 0 )
    {
      ImageURLs = i_other.ImageURLs;
    }
    else
    {
      // Only sizes already present here are updated. A changed URL drops that size's cached bytes
      // so they cannot pair with the new URL, and sizes found only in the other copy are not
      // added.
      List<string> keys = new List<string>( i_other.ImageURLs.Keys );
      for ( int i = 0; i < keys.Count; i++ )
      {
        if ( ImageURLs.ContainsKey( keys[i] ) )
        {
          if ( ImageURLs[keys[i]] != i_other.ImageURLs[keys[i]] )
          {
            ImageURLs[keys[i]] = i_other.ImageURLs[keys[i]];
            ProfileImagesBytes.Remove( keys[i].ToString() );
          }
        }
      }
    }
  }
}
