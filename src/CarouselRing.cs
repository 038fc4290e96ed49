using System;
using UnityEngine;
using UnityEngine.UI;

// we have a script for CarouselRing, but really you want the Carousel base class with its generic controls
// to work with arbitrary arrangements of items

// we might get the behavior using only the base class anyway; keep note of eg the mod function if we implement this in base
public abstract class CarouselRing : CarouselBase
{
    [Tooltip ("Synced carousel for UI elements")]
    public UICarousel uiCarousel;
    [Tooltip ("Ring char deck radius")]
    public float radius = 5;

    protected override void Init()
    {
        // Set before the first input frame; ListenInput and SetCurrentIndex read it.
        loop = true; // always loop for this form of carousel (ring)

        // The UI carousel must be assigned before Start, or this throws.
        uiCarousel.SetCurrentIndex(index); // update uiCarousel with initial index value
    }

    // a hardcoded value to bypass the lerp function above (which is a strong signal that it should be part of the base class)
    public void Activate(int activeChar)
    {
        // Only the index is set; IndexUpdate then rotates the ring to it over the next frames.
        index = activeChar;
        isSwiping = false;

        uiCarousel.SetCurrentIndex(index);
    }

    // arranges items into a circle using trigonometry
    // if we also open source the CarouselSquare (etc) derivatives, we can generalize this math into them too
    protected override void ArrangeItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Each item sits 1/Count of a turn apart, shifted by the offset, e.g. with 4 items and
            // offset 0 item 1 sits at 270 degrees.
            float angle = ((items.Count - (i - offset)) / items.Count) * 2 * Mathf.PI; // we hinge off the current offset value
            // Negated so that at offset 0 item 0 is at -radius on z.
            Vector3 pos = (new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle))) * -radius; // the spread makes sense at least...

            // assuming the items are all 1fX1f plane sizes, we need to add a depth value to discover an appropriate radius
            // so we get a gap between them (this may line up with transforms vs RectTransforms? shouldn't matter here)

            if (items[i] != null)
            {
                items[i].transform.localPosition = pos;
            }
        }
    }

    // spring-like interpolation that moves to the next active item evenly
    protected override void IndexUpdate()
    {
        // secondary this method currently must be member implemented in its derivatives; 
        // for the improved logic about which items to show/hide to go @ base class level (see isInAdjacentChar)

        if (index < 0)
        {
            index = 0;
        }
        if (index > items.Count - 1)
        {
            index = items.Count - 1;
        }

        // The clamp above sets index to -1 when the list is empty; this return stops the angle
        // maths from using it.
        if (items.Count <= 0)
        {
            return; // basically for if the source deck is empty
        }

        ShowNeighborsOnly();

        float indexDegree = ((float)index / items.Count) * 360; // angle of the 'active' item we would like to be on

        // Offset is in items, so one full turn is offset equal to Count.
        float currentDegree = offset / items.Count * 360;

        if (currentDegree != indexDegree)
        {
            if (currentDegree < indexDegree)
            {
                // LerpAngle takes the shorter way round, so the ring can cross 0/360 when going to
                // a neighbour.
                currentDegree = Mathf.LerpAngle(currentDegree, indexDegree, 0.1f * itemMoveSpeed);

                if (indexDegree - currentDegree < 0.01f)
                {
                    currentDegree = indexDegree;
                }
            }
            if (currentDegree > indexDegree)
            {
                currentDegree = Mathf.LerpAngle(currentDegree, indexDegree, 0.1f * itemMoveSpeed);

                if (currentDegree - indexDegree < 0.01f)
                {
                    currentDegree = indexDegree;
                }
            }

            // The eased angle is written back as an offset in items for ArrangeItems.
            offset = ((currentDegree / 360) * items.Count);
        }
    }

    protected override void ListenInput()
    {
        int lastIndex = index;

        base.ListenInput();

        // The UI carousel is told only when a drag changes the index.
        if (index != lastIndex && uiCarousel != null)
        {
            uiCarousel.SetCurrentIndex(index);
        }
    }

    /*** remaining help methods for managing items ***/


    private void ShowNeighborsOnly()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == null)
            {
                Debug.LogError("Char in the shop is null");
                continue;
            }

            bool showChar = false;

            // Only the selected item and its two ring neighbours are active; the first and last
            // items count as neighbours.
            if (index == i)
            {
                showChar = true;
            }
            else if (index == 0)
            {
                showChar = (i == items.Count - 1) || (i == 1);
            }
            else if (index == items.Count - 1)
            {
                showChar = (i == items.Count - 2) || (i == 0);
            }
            else
            {
                showChar = Mathf.Abs(i - index) <= 1;
            }

            if (!showChar) // Do not show
            {
                items[i].transform.gameObject.SetActive(false);
            }
            else // Show
            {
                items[i].transform.gameObject.SetActive(true);
            }
        }
    }
}
