/*
 * Ring carousel of the character shop prefabs that, once the base Start has spawned them, gives
 * each spawned character the currently selected board.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

public class CarouselRingChars : CarouselRing
{
    protected override ReadOnlyCollection<GameObject> sourcePrefabs
    {
        get
        {
            return InfiniteRunner.Game.Characters.instance.prefabsShop;
        }
    }

    public override void Start()
    {
        base.Start();

        // Runs after base.Start, because the items list is only filled by the spawn inside it;
        // called earlier, the loop would find no items.
        SetNewBoard();
    }

    public void SetNewBoard()
    {
        for (int i = 0; i < items.Count; i++)
        {
            InfiniteRunner.Player.CharHelper chelp = items[i].GetComponentInChildren<InfiniteRunner.Player.CharHelper>();

            if (chelp != null)
            {
                chelp.SetNewBoard(InfiniteRunner.Game.Boards.instance[(int)InfiniteRunner.Game.Boards.instance.SelectedBoard].Prefab, true);
            }
        }
    }
}
