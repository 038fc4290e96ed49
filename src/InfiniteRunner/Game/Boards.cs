/*
 * Board pairs a serialized board name with its prefab and builds a store id from the Boards prefix
 * plus the upper-case name. Boards is the scene singleton that holds the list, looks boards up by
 * index or name, and saves the selected board in PlayerPrefs as its integer value, restoring it in
 * OnEnable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InfiniteRunner.Game
{
    [System.Serializable]
    public class Board
    {
        [SerializeField]
        private BoardName boardName;

        [SerializeField]
        private GameObject prefab;

        public string SimpleIPID { get { return Boards.instance.simpleIAPIDPrefix + boardName.ToString().ToUpper(); } }

        public BoardName Name { get { return boardName; } }

        public GameObject Prefab { get { return prefab; } }
    }

    public class Boards : MonoBehaviour
    {
        public static Boards instance;

        [Tooltip("Prefix used to form id in simple iap")]
        public string simpleIAPIDPrefix;

        private BoardName selectedBoard;

        [SerializeField]
        private Board[] boards;

        public int Count { get { return boards.Length; } }

        public BoardName SelectedBoard
        {
            get
            {
                return selectedBoard;
            }
            set
            {
                PlayerPrefs.SetInt("prefs_ActiveBoard",(int)value);
                selectedBoard = value;
            }
        }

        public Board this[int key]
        {
            get { return boards[key]; }
        }

        public Board this[BoardName key]
        {
            // First throws if no board has that name.
            get { return boards.First(ch => ch.Name == key); }
        }

        public ReadOnlyCollection<GameObject> prefabsShop { get { return boards.Select(ch => ch.Prefab).ToList().AsReadOnly(); } }

        public void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            // The saved number is used as an array index, so the board restored is whichever sits
            // at that position; an out-of-range value throws.
            selectedBoard = boards[GetSelectedBoard()].Name;
        }

        private int GetSelectedBoard()
        {
            return PlayerPrefs.GetInt("prefs_ActiveBoard", 0);
        }
    }
}
