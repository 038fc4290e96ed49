using System;
using UnityEngine;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// Everything decideable. Use Probability Random to get random beahviour. All the rest are just examples :).
    /// </summary>
    public enum SectionSelectionType
    {
        /// <summary>
        /// ProbabilityRandom is the one intended for random selection; the others are example
        /// strategies.
        /// </summary>
        ProbabilityRandom,
        ProbabilityLoop,
        Linear,
        None
    }
}
