/*
 * Switches between the game world and a shop with two carousel decks, one for characters and one
 * for boards. Activate turns off the ambient shader updates, the gameplay camera and the curved
 * shader. It shows the shop camera and the deck whose UI carousel is visible, and points both
 * decks at the current selection; Deactivate reverses this. Choosing a purchased item that is not
 * yet selected saves it, refreshes the player model, syncs the UI carousel and plays a sound. A
 * new character also locks input, triggers its animation and returns to the main menu after a
 * pause.
 */
using System.Collections;
using UnityEngine;

public class ShopMain : MonoBehaviour
{
    public static ShopMain instance;

    public CarouselRingChars charDeck;
    public CarouselRingBoards boardsDeck;

    [Tooltip("Canvas object for the shop")]
    public Canvas CanvasShop;

    public Camera shopCamera;

    private InfiniteRunner.Player.CameraController cameraController;
    private InfiniteRunner.Game.AudioManager audioManager;
    public float pauseBtwEquipAndMainMenu = 2f;

    /// <summary>
    /// Write-only. Locks or unlocks the character deck and the shop canvas together; the boards
    /// deck is not changed.
    /// </summary>
    private bool Interactible
    {
        set
        {
            charDeck.Interactible = value;
            InfiniteRunner.Game.GUI.CanvasLogic logic = CanvasShop.GetComponent<InfiniteRunner.Game.GUI.CanvasLogic>();
            if (null == logic)
            {
                Debug.LogError("ShopMain's parents Canvas does not have Canvas Logic attached!");
                // Without a CanvasLogic, only the character deck's lock changes.
                return;
            }

            logic.Interactible = value;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        audioManager = InfiniteRunner.Game.AudioManager.instance;
        cameraController = InfiniteRunner.Player.CameraController.instance;
    }

    public void Activate()
    {
        InfiniteRunner.World.AmbientManager.instance.Deactivate();
        cameraController.thisCamera.gameObject.SetActive(false);
        shopCamera.gameObject.SetActive(true);
        // Only the deck of the open tab is turned on; both decks open on the currently selected item.
        charDeck.gameObject.SetActive(charDeck.uiCarousel.gameObject.activeInHierarchy);
        // Activate runs on both decks, even one just turned off, setting its index and UI carousel
        // to the saved selection.
        charDeck.Activate((int)InfiniteRunner.Game.Characters.instance.SelectedCharacter);

        boardsDeck.gameObject.SetActive(boardsDeck.uiCarousel.gameObject.activeInHierarchy);
        boardsDeck.Activate((int)InfiniteRunner.Game.Boards.instance.SelectedBoard);

        Interactible = true;
        CurvedShader.instance.gameObject.SetActive(false);
    }

    public void Deactivate()
    {
        InfiniteRunner.World.AmbientManager.instance.Activate();
        cameraController.thisCamera.gameObject.SetActive(true);
        shopCamera.gameObject.SetActive(false);
        charDeck.gameObject.SetActive(false);
        boardsDeck.gameObject.SetActive(false);
        CurvedShader.instance.gameObject.SetActive(true);
    }

    public void SelectCurrentCharacter()
    {
        int selected = charDeck.GetCurrentIndex();

        // Nothing happens unless the item is purchased and differs from the current selection, so
        // tapping the equipped item again does nothing.
        if (SIS.DBManager.isPurchased(InfiniteRunner.Game.Characters.instance[selected].SimpleIPID) && InfiniteRunner.Game.Characters.instance.SelectedCharacter != (InfiniteRunner.Game.CharName)selected)
        {
            // Input is not unlocked here; the next Activate sets it back to true.
            Interactible = false;

            InfiniteRunner.Game.Characters.instance.SelectedCharacter = (InfiniteRunner.Game.CharName)selected;

            InfiniteRunner.Game.GameManager.instance.UpdateCharModelAndBoard();

            charDeck.uiCarousel.SetCurrentIndex(selected);

            // The Animator may be missing; the walk-away coroutine below still runs and closes the
            // shop after the delay.
            Animator anim = charDeck.GetCurrentItem().gameObject.GetComponentInChildren<Animator>();

            if (anim != null)
            {
                anim.SetTrigger(ShopAnimation.SelectChar.ToString());
            }
            StartCoroutine(WaitForWalkAway(anim));

            audioManager.PlaySoundEffect(InfiniteRunner.Game.SoundEffects.GUIButtonEquip);
        }
    }

    public void SelectCurrentBoard()
    {
        int selected = boardsDeck.GetCurrentIndex();
        if (SIS.DBManager.isPurchased(InfiniteRunner.Game.Boards.instance[selected].SimpleIPID) && InfiniteRunner.Game.Boards.instance.SelectedBoard != (InfiniteRunner.Game.BoardName)selected)
        {
            InfiniteRunner.Game.Boards.instance.SelectedBoard = (InfiniteRunner.Game.BoardName)selected;
            InfiniteRunner.Game.GameManager.instance.UpdateCharModelAndBoard();
            // Gives every item in the character deck the newly selected board.
            charDeck.SetNewBoard();
            boardsDeck.uiCarousel.SetCurrentIndex(selected);

            audioManager.PlaySoundEffect(InfiniteRunner.Game.SoundEffects.GUIButtonEquip);
        }
    }

    private IEnumerator WaitForWalkAway(Animator charAnim)
    {
        // The body runs once: after the delay it closes the shop, switches to the main menu and
        // ends with yield break.
        while (true)
        {
            yield return new WaitForSeconds(pauseBtwEquipAndMainMenu);
            
            Deactivate();
            InfiniteRunner.Game.GUI.GUIStateMachine.instance.ChangeGUIState(InfiniteRunner.Game.GUI.GUIState.MainMenu);

            yield break;
        }
    }
}
