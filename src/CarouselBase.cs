using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

// tip: if working properly on mobile (devs to confirm) but not on PC, check your Input Manager

// we have a script for CarouselRing, but really you want the Carousel base class with its generic controls
// to work with arbitrary arrangements of items

[DisallowMultipleComponent]
public abstract class CarouselBase : MonoBehaviour
{
    /*** exposed attributes ***/
    [Tooltip ("Cameras for displaying the carousel")]
    public Camera carouselCamera;
    [Tooltip ("Spacing between items")]
    public float itemSpacing = 1f;
    [Tooltip ("Item move speed")]
    public float itemMoveSpeed = 1f;



    /*** members ***/

    public bool Interactible
    {
        get { return interactible; }
        set { interactible = value; }
    }
    private bool interactible = true;

    // the source prefabs to instantiate into our deck
    protected abstract ReadOnlyCollection<GameObject> sourcePrefabs { get; }

    protected List<GameObject> items = new List<GameObject>();

    // implement these in derivatives
    protected bool loop; //required to run already
    protected float sizeX; //required to run already
    protected float offset; //required to run already

    protected int index; //required here
    protected bool isSwiping; //required here

    private Vector3 touchBeginPoint;
    private float startingOffset;
    private float startingOffsetRaw;

    private const float camToItemDistance = 2;
    private bool isAnimating = false;



    /*** implement these in derivatives ***/
    protected abstract void Init();
    protected abstract void ArrangeItems();


    /*** class methods ***/

    // looks up size of the source deck and instantiates it in a ring form

    public virtual void Start()
    {
        // Uses the character count even in the boards carousel.
        sizeX = InfiniteRunner.Game.Characters.instance.Count * itemSpacing;
            // Offset is measured in items, not world units.
            offset = 0; // items at pos 0 move to neg

            Init();
        

        isAnimating = false;
        isSwiping = false;

        IntroAnimation();
    }

    private void Update()
    {
        foreach (GameObject o in items)
        {
                if (o != null)
                {
                    // Keeps every item turned toward a point one unit below the camera.
                    o.transform.LookAt(carouselCamera.transform.position + Vector3.down);
                }
        }

        ArrangeItems();

        if (Interactible)
        {
            ListenInput();
        }

        if (!isSwiping)
        {
            IndexUpdate();
        }
    }

    private void IntroAnimation()
    {
        isAnimating = true;

        // spawn players
        for (int i = 0; i < sourcePrefabs.Count; i++)
        {
            // Items keep the order of the source prefabs, so a carousel index equals a prefab
            // index.
            AddItem(sourcePrefabs[i]);
        }

        isAnimating = false;
    }

    protected virtual void ListenInput()
    {
        // this currently is all providing a sort of velocity operation... we can match up the mouse/touch
        // positions more directly, but then the elements must provide their rect widths to us so our calculations
        // map the magnitude correctly

        if (Input.touchCount > 0)
        {
            Touch t = Input.GetTouch(0); // base single touch only

            if (t.phase == TouchPhase.Began)
            {
                // A fixed depth of 2 units keeps screen-to-world drag distances the same between
                // frames.
                touchBeginPoint = carouselCamera.ScreenToWorldPoint(new Vector3(t.position.x, t.position.y, camToItemDistance));

                startingOffsetRaw = offset;
                startingOffset = offset * itemSpacing;
            }

            if (t.phase == TouchPhase.Moved)
            {
                Vector3 touchPoint = carouselCamera.ScreenToWorldPoint(new Vector3(t.position.x, t.position.y, camToItemDistance));

                // World drag divided by spacing gives items moved; clamped to 1.05 items either
                // side of the start, so one drag moves at most one item.
                offset = Mathf.Clamp((startingOffset + (touchBeginPoint.x - touchPoint.x)) / itemSpacing, startingOffsetRaw - 1.05f, startingOffsetRaw + 1.05f);

                if (!loop)
                {
                    // Without looping, the offset stays between the first and last item.
                    if (offset > items.Count - 1)
                    {
                        offset = items.Count - 1;
                    }
                    if (offset < 0)
                    {
                        offset = 0;
                    }
                }

                isSwiping = true;
                // The nearest item to the drag position becomes the index.
                index = (int)Mathf.Round(offset);
            }

            if (t.phase == TouchPhase.Ended)
            {
                isSwiping = false;
            }

        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchBeginPoint = carouselCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camToItemDistance));

                startingOffsetRaw = offset;
                startingOffset = offset * itemSpacing;
            }

            if (Input.GetMouseButton(0))
            {
                Vector3 touchPoint = carouselCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camToItemDistance));

                offset = Mathf.Clamp((startingOffset + (touchBeginPoint.x - touchPoint.x)) / itemSpacing, startingOffsetRaw - 1.05f, startingOffsetRaw + 1.05f);

                if (!loop)
                {
                    if (offset > items.Count - 1)
                    {
                        offset = items.Count - 1;
                    }
                    if (offset < 0)
                    {
                        offset = 0;
                    }
                }

                isSwiping = true;
                index = (int)Mathf.Round(offset);
            }

            if (Input.GetMouseButtonUp(0))
            {
                isSwiping = false;
            }
        }

        // Wraps the index into 0..Count-1, e.g. -1 with 5 items becomes 4; with no items this
        // divides by zero.
        index = Mod(index, items.Count);
    }

    protected virtual void IndexUpdate()
    {
        if (index < 0)
        {
            index = 0;
        }
        if (index > items.Count - 1)
        {
            index = items.Count - 1;
        }

        float centerX = 0; // hard-coded central position, does not move (anymore)

        if (offset != centerX)
        {
            if (offset < centerX)
            {
                // Eases offset 10% toward the centre each frame at speed 1, snapping once within
                // 0.01.
                offset = Mathf.Lerp(offset, centerX, 0.1f * itemMoveSpeed);

                if (centerX - offset < 0.01f)
                {
                    offset = centerX;
                }
            }
            if (offset > centerX)
            {
                offset = Mathf.Lerp(offset, centerX, 0.1f * itemMoveSpeed);

                if (offset - centerX < 0.01f)
                {
                    offset = centerX;
                }
            }
        }
        else
        {
            offset = centerX;
        }
    }

    // adds a powerup selection gameobject container and instantiates the source within it
    private void AddItem(GameObject shopPrefab)
    {
        // parent the shop item to a container
        GameObject itemContainer = Instantiate(InfiniteRunner.Game.Characters.instance.shopContainer, transform);
        // The container from Characters is the parent for every carousel, boards included.
        Instantiate(shopPrefab, itemContainer.transform); // instantiate the shop prefab as a child of the GO

        // set the layer to 3DGUI for the container itself
        TransformExtensions.ChangeLayersRecursively(itemContainer.transform, _Cn.layer_3DGUI);

        // Parks the new item far off-screen until ArrangeItems places it.
        itemContainer.transform.position = Vector3.one * 999999f;

        items.Add(itemContainer);
    }


    /*** methods for global control ***/

    public int GetCurrentIndex()
    {
        return index;
    }

    public void SetCurrentIndex(int value)
    {
        // With looping, stepping past either end wraps to the other end.
        if (loop)
        {
            if (value < 0)
            {
                value = items.Count - 1;
            }
            if (value > items.Count - 1)
            {
                value = 0;
            }
        }


        // Out-of-range values are ignored without looping, so Next on the last item does nothing.
        if (value >= 0 && value < items.Count)
        {
            index = value;
        }
    }

    public GameObject GetCurrentItem()
    {
        if (!isAnimating)
        {
            // Throws if the list is empty, since index 0 does not exist.
            return items[index].gameObject;
        }

        return null;
    }

    public void Next()
    {
        SetCurrentIndex(index + 1);


    }

    public void Prev()
    {
        SetCurrentIndex(index - 1);
    }

    protected int Mod(int x, int m)
    {
        // C# % keeps the sign of x, so negative results are shifted up by m.
        int r = x % m;
        return r < 0 ? r + m : r;
    }
}
