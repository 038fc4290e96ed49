/*
 * Character pairs a serialized name with in-game and shop prefabs and a SoundEffects value, and
 * builds a store id from the Characters prefix plus the upper-case name. Characters is the scene
 * singleton that holds the list, looks characters up by index or name and lists the shop prefabs.
 * The selected character is saved in PlayerPrefs as its integer value and restored in OnEnable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InfiniteRunner.Game
{
    [System.Serializable]
    public class Character
    {
        [SerializeField]
        private CharName charName;

        [SerializeField]
        private GameObject characterPrefabIngame;

        [SerializeField]
        private GameObject characterPrefabShop;

        [SerializeField]
        private SoundEffects characterSoundEffect;

        /// <summary>
        /// The id depends on Characters.instance, so reading it before that singleton's Awake
        /// fails.
        /// </summary>
        public string SimpleIPID { get { return Characters.instance.simpleIAPIDPrefix + charName.ToString().ToUpper(); } }

        public CharName Name { get { return charName; } }

        public GameObject PrefabIngame { get { return characterPrefabIngame; } }

        public GameObject PrefabShop
        {
            get { return characterPrefabShop; }
        }

        public SoundEffects SoundEffect
        {
            get { return characterSoundEffect; }
        }
    }

    public class Characters : MonoBehaviour
    {
        public static Characters instance;

        [Tooltip("Prefix used to form id in simple iap")]
        public string simpleIAPIDPrefix;

        public GameObject playerContainer;
        public GameObject shopContainer;

        private CharName selectedCharacter;

        [SerializeField]
        private Character[] chars;

        public int Count { get { return chars.Length; } }

        public CharName SelectedCharacter
        {
            get
            {
                return selectedCharacter;
            }
            set
            {
                PlayerPrefs.SetInt("prefs_ActiveChar", (int)value);
                selectedCharacter = value;
            }
        }

        public Character this[int key]
        {
            get { return chars[key]; }
        }

        public Character this[CharName key]
        {
            // First throws if no character has that name.
            get { return chars.First(ch => ch.Name == key); }
        }

        /// <summary>
        /// Builds a new read-only list of shop prefabs on every access.
        /// </summary>
        public ReadOnlyCollection<GameObject> prefabsShop { get { return chars.Select(ch => ch.PrefabShop).ToList().AsReadOnly(); } }

        public void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            // The saved number indexes the array directly, so the character restored is whichever
            // sits at that position, and an out-of-range value throws.
            selectedCharacter = chars[GetSelectedCharacter()].Name;
        }

        private int GetSelectedCharacter()
        {
            return PlayerPrefs.GetInt("prefs_ActiveChar", 0);
        }
    }
}
