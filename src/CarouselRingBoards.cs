/*
 * Ring carousel whose items are built from the board shop prefabs held by the Boards singleton.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

public class CarouselRingBoards : CarouselRing
{
    protected override ReadOnlyCollection<GameObject> sourcePrefabs
    {
        get
        {
            return InfiniteRunner.Game.Boards.instance.prefabsShop;
        }
    }
}
