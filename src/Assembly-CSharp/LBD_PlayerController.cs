/*
 * Fills one leaderboard slot in one of three looks by toggling PlayerObject, FriendObject and
 * NoFriendObject: a matched friend, the local player, or an empty invite slot. The caller chooses
 * a SetData overload or SetEmpty. Each of these sets Score, which the leaderboard uses to sort
 * slots, and fills the visible labels. InviteFriend sends an app invite only while a Facebook
 * login is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class LBD_PlayerController : DialogController
{
  public GameObject PlayerObject;
  public GameObject FriendObject;
  public GameObject NoFriendObject;
  public Image PlayerImage;
  public Image FriendImage;
  public Text PlayerName;
  public Text PlayerScore;
  [HideInInspector]
  public int Score;


  public override bool Initialize(string name)
  {
    base.Initialize(name);

    return true;
  }

  public override void Terminate()
  {
    base.Terminate();
  }

  public override void Enter()
  {
    base.Enter();
    Entered();
  }

  public override void Exit(bool terminate)
  {
    base.Exit(terminate);
    Exited();
  }


  /// <summary>
  /// Returns false and shows the no-friend look when the FBID matches no known friend or that
  /// friend has no large picture; the leaderboard then discards this slot.
  /// </summary>
  public bool SetData(Leaderboard.Leader leader)
  {
    FacebookFriend friend = FacebookManager.Instance.GetFriendWithFBID(leader.FBID);
    if (friend != null && friend.GetTexture(PictureSize.large) != null)
    {
      PlayerObject.SetActive(false);
      FriendObject.SetActive(true);
      NoFriendObject.SetActive(false);

      Texture2D texture = friend.GetTexture(PictureSize.large);
      // The sprite covers the whole texture and has a centred pivot.
      Sprite mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
      FriendImage.sprite = mySprite;

      PlayerName.text = friend.Name;

      // Score holds the result of BitUtil.ReadBitsAsInt(0, 22, ...), not the raw leader score, so
      // sorting and display both use that value; "N0" adds group separators and no decimals, e.g.
      // 1234567 shows as "1,234,567" under an English culture.
      Score = BitUtil.ReadBitsAsInt(0, 22, leader.Score);
      PlayerScore.text = Score.ToString("N0");

      return true;
    }
    else
    {
      PlayerObject.SetActive(false);
      FriendObject.SetActive(false);
      NoFriendObject.SetActive(true);

      return false;
    }
  }

  public void SetData(int myScore)
  {
    PlayerObject.SetActive(true);
    FriendObject.SetActive(false);
    NoFriendObject.SetActive(false);

    Score = BitUtil.ReadBitsAsInt(0, 22, myScore);

    // Uses the same whole-texture, centre-pivot sprite as the friend case, built from the saved
    // player picture.
    Texture2D texture = SaveUtils.GetCurrentPictureTexture(true);
    Rect rect = new Rect(0, 0, texture.width, texture.height);
    Sprite mySprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
    PlayerImage.sprite = mySprite;

    // Logged-in players see their profile name; otherwise the localized ui_you text is shown in
    // capitals.
    if (FacebookManager.Instance.IsActiveLoggedIn)
    {
      PlayerName.text = FacebookManager.Instance.FBProfileName;
    }
    else
    {
      PlayerName.text = CSVManager.Get("GameText", "ui_you", CSVManager.Language).ToUpper();
    }
    PlayerScore.text = Score.ToString("N0");
  }

  public void SetEmpty()
  {
    PlayerObject.SetActive(false);
    FriendObject.SetActive(false);
    NoFriendObject.SetActive(true);

    // A zero score sorts this invite slot after any positive score.
    Score = 0;
    PlayerScore.text = CSVManager.Get("GameText", "ui_friend", CSVManager.Language);
    PlayerName.text = CSVManager.Get("GameText", "ui_invite", CSVManager.Language);
  }

  public void InviteFriend()
  {
    // Both URIs are parsed before the login check, so a malformed tuning URL throws even when no
    // invite would be sent.
    Uri appLinkUrl = new System.Uri(Game.Instance.Tuning.URL.InviteFriendsURL);
    Uri previewImageUrl = new System.Uri(Game.Instance.Tuning.URL.InviteFriendsImageURL);

    if (FacebookManager.Instance.IsActiveLoggedIn)
    {
      Facebook.Unity.FB.Mobile.AppInvite(appLinkUrl, previewImageUrl);
    }
  }
}
