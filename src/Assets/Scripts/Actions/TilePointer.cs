/*
 * Places and animates a pointer object that shows the player a move or a tap. The first Initialize
 * takes two grid cell indices, places the pointer on the start cell and picks a swipe animation
 * from the direction between the cells. The second places a "tap" animation at a given world
 * position, with a rotation and offset that depend on whether it points up. Both read the
 * SkeletonAnimation from Pointer, so Pointer must be assigned before either is called.
 */
using UnityEngine;

/// <summary>
/// Arrow pointer for solutions.
/// </summary>
public class TilePointer : MonoBehaviour
{
    public GameObject Pointer;
    private SpriteRenderer mSprite;
    private int mStart;
    private int mEnd;
    private int PlayCount;
    private SkeletonAnimation mAnimation;

    // Use this for initialization
    void Start()
    {
    }

    public void Initialize(int start, int end)
    {
        this.mStart = start;
        this.mEnd = end;
        this.PlayCount = 0;
        // Only the signs of the x and y parts of this direction matter in SetAnimationDirection.
        Direction dir = Globals.Grid.GetDifferenceBetween(end, start);
        mAnimation = Pointer.GetComponent<SkeletonAnimation>();
        // Pointer is put on the world position of the start cell before the direction sets this
        // object's own position.
        Pointer.transform.position = Globals.Grid.GetPositionOf(this.mStart);
        SetAnimationDirection(dir);
    }

    public void Initialize(Vector3 pos, bool up)
    {
        mAnimation = Pointer.GetComponent<SkeletonAnimation>();

        // Rotation about z is 70 degrees when not up and 25 degrees when up, each with its own
        // local offset for Pointer.
        if(!up)
        {
            Pointer.transform.localEulerAngles = new Vector3(0, 0,  70);
            Pointer.transform.localPosition = new Vector3(2.12f, -.4f, 0);
        }
        else
        {
            Pointer.transform.localEulerAngles = new Vector3(0, 0, 25);
            Pointer.transform.localPosition = new Vector3(1.3f, -1.7f, 0);
        }
        //after sorting is set... because the model is inside the pointer
        Pointer.GetComponentInChildren<Renderer>().sortingOrder = 800;

        mAnimation.AnimationName = "tap";

        // The angle and offset above are local to Pointer, while pos is the world position of this
        // object.
        this.gameObject.transform.position = pos;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Only Pointer's own layer changes; setting GameObject.layer does not change its children.
    /// </summary>
    public void SetLayer(int layer)
    {
        this.Pointer.layer = layer;
    }

    private void SetAnimationDirection(Direction dir)
    {
        // Any nonzero x counts as horizontal, even when y is nonzero too. For example (0,-1) gives
        // swipeUp and (1,0) gives swipeRight. The positions set here are absolute and replace this
        // object's earlier position.
        if(dir.x == 0) //vertical
        {
            if(dir.y < 0)
            {
                mAnimation.AnimationName = "swipeUp";
                gameObject.transform.position = new Vector3(0.3f, 0, 0);
            }
            else
            {
                mAnimation.AnimationName = "swipeDown";
                gameObject.transform.position = new Vector3(0, -0.8f, 0);
            }
        }
        else
        {
            if(dir.x < 0)
            {
                mAnimation.AnimationName = "swipeLeft";
                gameObject.transform.position = new Vector3(0.5f, -1.8f, 0);
            }
            else
            {
                mAnimation.AnimationName = "swipeRight";
                gameObject.transform.position = new Vector3(0.8f, -1.6f, 0);
            }
        }
    }

    private void PlayArrow()
    {
        PlayCount++;
    }

    public void UpdateArrow(float f)
    {
    }
}
