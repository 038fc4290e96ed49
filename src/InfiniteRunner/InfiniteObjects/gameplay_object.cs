/*
 * GameplayObject adds a section filter and a cached first child to InfiniteObject, and SectionList
 * keeps the allowed section numbers as a set. Init must run before CanSpawnInSection, which treats
 * an empty section list as allowing every section.
 */
using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.Game;

namespace InfiniteRunner.InfiniteObjects
{
    public abstract class GameplayObject : InfiniteObject
    {
        [HideInInspector] public List<int> sections;
        private SectionList sectionList;

        [HideInInspector] public GameObject childObject;
        [HideInInspector] public Transform childTransform;

        public override void Init()
        {
            base.Init();

            // The constructor copies the values into a set, so duplicates collapse and later edits
            // to sections are not seen until Init runs again.
            sectionList = new SectionList(sections);

            // Requires the object to have at least one child.
            childTransform = thisTransform.GetChild(0);
            childObject = childTransform.gameObject;
        }

        public bool CanSpawnInSection(int section)
        {
            return (sectionList.Count() == 0 || sectionList.ContainsSection(section)); 
        }
    }

    public class SectionList
    {
        public HashSet<int> sections;

        public SectionList(List<int> sectionArray)
        {
            sections = new HashSet<int>();

            for (int i = 0; i < sectionArray.Count; i++)
            {
                sections.Add(sectionArray[i]);
            }
        }

        public bool ContainsSection(int section)
        {
            return sections.Contains(section);
        }

        public int Count()
        {
            return sections.Count;
        }
    }
}
