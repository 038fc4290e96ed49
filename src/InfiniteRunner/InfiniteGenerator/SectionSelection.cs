using System.Collections.Generic;
using UnityEngine;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// Chooses the section the track is in by the distance the platforms have covered. A section
    /// lasts sectionLength; then the next one is chosen by the selection type:
    /// ProbabilityRandom draws any other section by its probability, ProbabilityLoop draws by
    /// probability too but uses every section once before one comes again, Linear follows the
    /// list in order and None stays in the section it is in.
    /// </summary>
    public class SectionSelection : MonoBehaviour
    {
        public SectionSelectionType sectionSelectionType = SectionSelectionType.ProbabilityRandom;

        /// <summary>
        /// The sections in use, by number (the numbers platforms and scenes list).
        /// </summary>
        public List<int> sections = new List<int> { 0, 1, 2, 3, 4, 5 };
        /// <summary>
        /// Weight of each entry of sections; a missing entry counts 1.
        /// </summary>
        public List<float> probabilities = new List<float>();
        public float sectionLength = 2000f;

        private int activeSection;
        private float sectionEndDistance = -1f;
        private List<int> usedInLoop = new List<int>();

        /// <summary>
        /// Returns the same section until the distance passes its end, then the next one.
        /// </summary>
        public int GetSection(float totalDistance)
        {
            // The first call after a (re)start fixes where the active section ends.
            if (sectionEndDistance < 0f)
            {
                sectionEndDistance = totalDistance + sectionLength;
                return activeSection;
            }

            if (totalDistance >= sectionEndDistance)
            {
                activeSection = GetNextSection();
                sectionEndDistance = totalDistance + sectionLength;
            }

            return activeSection;
        }

        /// <summary>
        /// Continues with the given section, e.g. the one the startup track belongs to.
        /// </summary>
        public void SetActiveSectionsManually(int section)
        {
            activeSection = section;
            sectionEndDistance = -1f;
            usedInLoop.Clear();
            usedInLoop.Add(section);
        }

        public void ResetValues()
        {
            activeSection = sections.Count > 0 ? sections[0] : 0;
            sectionEndDistance = -1f;
            usedInLoop.Clear();
        }

        private int GetNextSection()
        {
            if (sections.Count < 2)
            {
                return activeSection;
            }

            switch (sectionSelectionType)
            {
                case SectionSelectionType.ProbabilityRandom:
                    return DrawSection(false);
                case SectionSelectionType.ProbabilityLoop:
                    // A loop is over once every section was used; the active one starts the next.
                    if (usedInLoop.Count >= sections.Count)
                    {
                        usedInLoop.Clear();
                        usedInLoop.Add(activeSection);
                    }
                    int section = DrawSection(true);
                    usedInLoop.Add(section);
                    return section;
                case SectionSelectionType.Linear:
                    int index = sections.IndexOf(activeSection);
                    return sections[(index + 1) % sections.Count];
                default:
                    return activeSection;
            }
        }

        /// <summary>
        /// Draws among the sections other than the active one (and, in a loop, not yet used) by
        /// their weights. With nothing to draw from the active section stays.
        /// </summary>
        private int DrawSection(bool skipUsed)
        {
            float total = 0f;
            for (int i = 0; i < sections.Count; i++)
            {
                if (CanDraw(i, skipUsed))
                {
                    total += GetWeight(i);
                }
            }

            if (total <= 0f)
            {
                return activeSection;
            }

            float point = Random.value * total;
            int last = -1;
            for (int i = 0; i < sections.Count; i++)
            {
                if (!CanDraw(i, skipUsed))
                {
                    continue;
                }

                last = i;
                point -= GetWeight(i);
                if (point <= 0f)
                {
                    return sections[i];
                }
            }

            return sections[last];
        }

        private bool CanDraw(int index, bool skipUsed)
        {
            if (sections[index] == activeSection || GetWeight(index) <= 0f)
            {
                return false;
            }
            return !skipUsed || !usedInLoop.Contains(sections[index]);
        }

        private float GetWeight(int index)
        {
            return index < probabilities.Count ? probabilities[index] : 1f;
        }
    }
}
