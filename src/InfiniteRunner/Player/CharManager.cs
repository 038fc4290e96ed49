/*
 * Keeps the current character model under this object, rebuilding it from the character list for
 * in-game or shop use, and puts a board prefab onto that model. The chosen indices persist between
 * calls, so passing -1 reuses the last character or board.
 */
using InfiniteRunner.Game;
using UnityEngine;

namespace InfiniteRunner.Player {
  public class CharManager : MonoBehaviour {
    private int activeCharInt;
    private GameObject activeCharModel;
    private CharHelper activeCharModelHelper;

    private int activeBoardInt;

    public void AttachCharModelToContainer(bool ingame, int newCharIndex = -1) {
      if (newCharIndex != -1) activeCharInt = newCharIndex;
      // The previous model is destroyed before the new one is created.
      if (activeCharModel != null) Destroy(activeCharModel);

      if (ingame) {
        activeCharModel = Instantiate(GameManager.characters[activeCharInt].PrefabIngame, transform, false);
      }
      else {
        activeCharModel = Instantiate(GameManager.characters[activeCharInt].PrefabShop, transform, false);
      }

      activeCharModelHelper = activeCharModel.GetComponent<CharHelper>();
    }

    public void AttachBoardModelToContainer(int newBoardIndex = -1) {
      if (newBoardIndex != -1) activeBoardInt = newBoardIndex;

      // Without a model, the new board index is still stored for a later call.
      if (activeCharModel != null) {
        var board = GameManager.boards[activeBoardInt].Prefab;
        // Passes false, so the copied board children keep their prefab layers.
        activeCharModel.GetComponent<CharHelper>().SetNewBoard(board, false);
      }
    }

    public GameObject GetActiveCharModel() {
      return activeCharModel;
    }

    public CharHelper GetActiveCharModelHelper() {
      // Fetched lazily, which needs a model to have been attached.
      if (activeCharModelHelper == null) {
        activeCharModelHelper = activeCharModel.GetComponent<CharHelper>();
      }

      return activeCharModelHelper;
    }

    public int GetActiveCharIndex() {
      return activeCharInt;
    }

    public int GetActiveBoardIndex() {
      return activeBoardInt;
    }

    public void SetModelStatus(bool active) {
      activeCharModel.SetActive(active);
    }


    public bool IsMale(CharName charName) {
      // True only for the four listed names.
      return charName.Equals(CharName.Amak) ||
             charName.Equals(CharName.Joey) ||
             charName.Equals(CharName.Luke) ||
             charName.Equals(CharName.Yeti)
          ? true
          : false;
    }
  }
}
