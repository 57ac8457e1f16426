/*
 * Sizes and places a map background panel. SetBottomEdgeAndHeight pins the panel to the bottom
 * centre of its parent with a given bottom edge and height. SetZDepth pushes its world depth out
 * in proportion to the UI scale. Enter and Exit finish at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAP_BackgroundController : DialogController
{
    public Image ChapterPanel;

    public override bool Initialize( string name )
    {
        base.Initialize( name );

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void SetZDepth()
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();

        Vector3 tempPos = rt.position;
        // Depth is scaled by 1 + UIScale, so a z of 10 at UIScale 0.5 becomes 15; every call
        // multiplies again.
        rt.position = new Vector3( rt.position.x, rt.position.y, rt.position.z * (1 + DialogManager.Instance.UIScale) );
        Vector3 pos = rt.position;
    }

    public void SetBottomEdgeAndHeight( float bottomEdge, float height, float buffer = 0.0f )
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();

        rt.anchorMax = new Vector2( 0.5f, 0f );
        rt.anchorMin = new Vector2( 0.5f, 0f );
        // The centre sits at bottomEdge + buffer + height/2, and the height loses a buffer on each
        // side. For bottomEdge 100, height 300 and buffer 10, the centre is at 260 and the height
        // 280, so the box spans 120 to 400. The width is always 495.
        rt.anchoredPosition = new Vector2( 0f, bottomEdge + buffer + height / 2f );
        rt.sizeDelta = new Vector2( 495f, height - 2f * buffer );

        // The world z is forced to 1, whatever SetZDepth set before.
        gameObject.transform.position = new Vector3( gameObject.transform.position.x, gameObject.transform.position.y, 1f );
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );

        Exited();
    }
}
