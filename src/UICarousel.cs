/*
 * Scrolls a horizontal strip of shop items, characters or boards, by moving its container to bring
 * the current child into view. It also sets the Equip and Equipped buttons from purchase and
 * selection state. Next and Prev wrap around the child count read in Start, and both go through
 * SetCurrentIndex, which stores the current index.
 */
using SIS;
using InfiniteRunner.Game;
using UnityEngine;
using UnityEngine.UI;

public class UICarousel : MonoBehaviour
{
    public GameObject container;
    public bool IsCharacters;
    [Tooltip("Step between elements of the carousel")]
    public float step;

    public GameObject btnEquip;
    public GameObject btnEquipped;

    private RectTransform containerTransform;
    private int containerElCnt;
    private int curIdx;

    private AudioManager audioManager;

    public void Start()
    {
        containerTransform = container.GetComponent<RectTransform>();
        containerElCnt = container.transform.childCount;
        audioManager = AudioManager.instance;
    }

    void OnEnable()
    {
        // Every successful purchase shows Equip, whatever product id arrives.
        IAPManager.purchaseSucceededEvent += OnItemBought;
    }

    void OnDisable()
    {
        IAPManager.purchaseSucceededEvent -= OnItemBought;
    }

    public void OnItemBought(string id)
    {
        btnEquip.SetActive(true);
    }

    public void SetCurrentIndex(int index)
    {
        // Looked up here too, as a strip on a hidden panel is set before its Start runs.
        containerTransform = container.GetComponent<RectTransform>();
        if (containerTransform)
        {
            // The container moves left by step per index, so step 400 at index 2 puts it at x
            // -800.
            containerTransform.GetComponent<RectTransform>().anchoredPosition = new Vector3(
                                                                                    -step * index, 
                                                                                    containerTransform.transform.localPosition.y,
                                                                                    containerTransform.transform.localPosition.z);
            curIdx = index;

            string id = IsCharacters ? Characters.instance[curIdx].SimpleIPID : Boards.instance[curIdx].SimpleIPID;
            // The selected enum is compared as an int with the carousel index, so the child order
            // must follow the enum order and the Characters or Boards indexing.
            int equippedItem = IsCharacters ? (int)Characters.instance.SelectedCharacter : (int)Boards.instance.SelectedBoard;
            // Unbought items show neither button; bought ones show Equipped when selected and
            // Equip otherwise.
            if (DBManager.isPurchased(id))
            {                
                if (equippedItem == curIdx)
                {
                    btnEquip.SetActive(false);
                    btnEquipped.SetActive(true);
                }
                else
                {
                    btnEquipped.SetActive(false);
                    btnEquip.SetActive(true);
                }                
            }
            else
            {
                btnEquip.SetActive(false);
                btnEquipped.SetActive(false);
            }
        }
    }

    public void Next()
    {
        audioManager.PlaySoundEffect(SoundEffects.GUINextButtonShop);

        // With 5 children, Next from index 4 wraps to 0, and Prev from 0 wraps to 4.
        if (curIdx == containerElCnt - 1)
        {
            SetCurrentIndex(0);
        }
        else
        {
            SetCurrentIndex(curIdx + 1);   
        }
    }

    public void Prev()
    {
        audioManager.PlaySoundEffect(SoundEffects.GUINextButtonShop);

        if (curIdx == 0)
        {
            SetCurrentIndex(containerElCnt - 1);
        }
        else
        {
            SetCurrentIndex(curIdx - 1);
        }
    }
}
