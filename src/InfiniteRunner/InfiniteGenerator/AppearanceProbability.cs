/*
 * Builds a distance-based probability table for a platform from its difficulty and
 * appearanceChance, then answers lookups by distance. Init fills a DistanceValueList with four
 * entries starting at 0, 4000, 8000 and 12000, each scaled from a fixed factor by
 * appearanceChance. Init must run before GetProbability or ResetValues, which both use the list it
 * creates.
 */
using UnityEngine;

namespace InfiniteRunner.InfiniteGenerator
{
    public class AppearanceProbability : MonoBehaviour
    {
        public enum PlatformDifficulty
        {
            Low,
            Medium,
            Hard,
            Extreme
        }

        private DistanceValueList occurProbabilities;

        /// <summary>
        /// Read only in Init, so changing it later has no effect until Init runs again.
        /// </summary>
        public PlatformDifficulty platformDifficulty = PlatformDifficulty.Medium;

        [Range(0.0f, 1.0f)]
        public float appearanceChance = 1f;

        public void Init()
        {
            // Init creates a new list on each call, so calling it twice replaces the earlier
            // entries instead of adding to them.
            occurProbabilities = new DistanceValueList();

            // Each entry has the same start and end value. With Medium and appearanceChance 0.8,
            // the four entries get 0.28, 0.32, 0.24 and 0.2.
            switch (platformDifficulty)
            {
                case PlatformDifficulty.Low:
                    occurProbabilities.values.Add(new DistanceValue(0, appearanceChance * 0.5f, 4000, appearanceChance * 0.5f, true));
                    occurProbabilities.values.Add(new DistanceValue(4000, appearanceChance * 0.35f, 8000, appearanceChance * 0.35f, true));
                    occurProbabilities.values.Add(new DistanceValue(8000, appearanceChance * 0.25f, 12000, appearanceChance * 0.25f, false));
                    // The last entry of each difficulty starts at 12000 and is given -1 as its end
                    // distance.
                    occurProbabilities.values.Add(new DistanceValue(12000, appearanceChance * 0.2f, -1, appearanceChance * 0.2f, false));
                    break;
                case PlatformDifficulty.Medium:
                    occurProbabilities.values.Add(new DistanceValue(0, appearanceChance * 0.35f, 4000, appearanceChance * 0.35f, true));
                    occurProbabilities.values.Add(new DistanceValue(4000, appearanceChance * 0.4f, 8000, appearanceChance * 0.4f, true));
                    occurProbabilities.values.Add(new DistanceValue(8000, appearanceChance * 0.3f, 12000, appearanceChance * 0.3f, false));
                    occurProbabilities.values.Add(new DistanceValue(12000, appearanceChance * 0.25f, -1, appearanceChance * 0.25f, false));
                    break;
                case PlatformDifficulty.Hard:
                    occurProbabilities.values.Add(new DistanceValue(0, appearanceChance * 0.15f, 4000, appearanceChance * 0.15f, true));
                    occurProbabilities.values.Add(new DistanceValue(4000, appearanceChance * 0.2f, 8000, appearanceChance * 0.2f, true));
                    occurProbabilities.values.Add(new DistanceValue(8000, appearanceChance * 0.35f, 12000, appearanceChance * 0.35f, false));
                    occurProbabilities.values.Add(new DistanceValue(12000, appearanceChance * 0.35f, -1, appearanceChance * 0.35f, false));
                    break;
                case PlatformDifficulty.Extreme:
                    // This first Extreme entry is a fixed 0.001, not scaled by appearanceChance,
                    // so it stays 0.001 even when appearanceChance is 0.
                    occurProbabilities.values.Add(new DistanceValue(0, 0.001f, 4000, 0.001f, true));
                    occurProbabilities.values.Add(new DistanceValue(4000, appearanceChance * 0.05f, 8000, appearanceChance * 0.05f, true));
                    occurProbabilities.values.Add(new DistanceValue(8000, appearanceChance * 0.1f, 12000, appearanceChance * 0.1f, false));
                    occurProbabilities.values.Add(new DistanceValue(12000, appearanceChance * 0.2f, -1, appearanceChance * 0.2f, false));
                    break;
            }

            occurProbabilities.Init();
        }

        public float GetProbability(float distance)
        {
            // Delegates to the list, which is null until Init runs, so calling this earlier throws
            // NullReferenceException.
            return occurProbabilities.GetValue(distance);
        }

        public void ResetValues()
        {
            occurProbabilities.ResetValues();
        }
    }
}
