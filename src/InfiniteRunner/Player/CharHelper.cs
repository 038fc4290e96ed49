/*
 * Controls a character model's visuals. SetNewBoard swaps the board's mesh, material and child
 * objects for a prefab's. SetInvincibility(true) stops any flashing, shows the wings and restores
 * their default material. StartBlinkInvincibility alternates the wings between a glass material
 * and that default, and SetInvincibility(false) hides the wings and ends the flashing.
 */
using System.Collections;
using InfiniteRunner.Game;
using UnityEngine;

namespace InfiniteRunner.Player {
  public class CharHelper : MonoBehaviour {
    public GameObject wings;
    public GameObject boardObj;

    public ParticleSystem[] snowlineParticles;


    private MeshRenderer[] wingsRenderer;

    private Material _wingsMaterialDefault;
    private bool blink;
    private MeshFilter boardMesh;
    private MeshRenderer boardRenderer;
    private Coroutine blinkRoutine;


    private void Awake() {
      if (wings != null) {
        wingsRenderer = wings.GetComponentsInChildren<MeshRenderer>();
        // The first wing renderer's material is kept as the default restored after flashing, so
        // the wings need at least one MeshRenderer.
        _wingsMaterialDefault = wingsRenderer[0].material;
      }
    }

    /// <summary>
    /// SetNewBoard
    /// replaces the board mesh, material and children; if isUI == true the new children are moved to the 3D GUI layer
    /// </summary>
    public void SetNewBoard(GameObject newBoardPrefab, bool isUI = true) {
      // The board components are fetched on first use and cached.
      if (boardMesh == null || boardRenderer == null) {
        boardMesh = boardObj.GetComponent<MeshFilter>();
        boardRenderer = boardObj.GetComponent<MeshRenderer>();
      }

      boardMesh.mesh = newBoardPrefab.GetComponent<MeshFilter>().sharedMesh;
      boardRenderer.material = newBoardPrefab.GetComponent<MeshRenderer>().sharedMaterial;

      // Old children are destroyed, then copies of the prefab's children are created under the
      // board.
      foreach (Transform child in boardObj.transform) Destroy(child.gameObject);
      foreach (Transform child in newBoardPrefab.transform) {
        var copy = Instantiate(child, boardObj.transform);
        if (isUI) copy.ChangeLayersRecursively(_Cn.layer_3DGUI);
      }
    }

    public void SetInvincibility(bool active) {
      if (active) {
        if (blinkRoutine != null) StopCoroutine(blinkRoutine);

        wings.SetActive(true);

        foreach (var mr in wingsRenderer) {
          mr.material = _wingsMaterialDefault;
        }
      }
      else {
        // Clearing blink makes the loop exit at its next check, after the current 0.12 s wait.
        if (blinkRoutine != null) blinkRoutine = null;
        blink = false;
        wings.SetActive(false);
      }
    }

    public void StartBlinkInvincibility() {
      blinkRoutine = StartCoroutine(BlinkInvincibility());
    }

    private IEnumerator BlinkInvincibility() {
      var i = 0;
      blink = true;
      while (blink) {
        // Even steps show glass and odd steps the default, switching every 0.12 s.
        if (i % 2 == 0) {
          foreach (var mr in wingsRenderer) {
            mr.material = _Assets.instance.materialGlass;
          }
        }
        else {
          foreach (var mr in wingsRenderer) {
            mr.material = _wingsMaterialDefault;
          }
        }

        i++;
        yield return new WaitForSeconds(0.12f);
      }
    }
  }
}
