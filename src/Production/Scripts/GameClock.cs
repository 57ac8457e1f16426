using UnityEngine;

// Hidden object made on first use that ticks Wait, RedTween and the Red sequencer once a frame.
public class GameClock : MonoBehaviour
{
    private static GameClock _instance = null;

    public static void Ensure()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("GameClock");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<GameClock>();
        }
    }

    private void Update()
    {
        Wait.Update();
        RedTween.Update();
        Red.Sequencer.Instance.Update();
    }
}
