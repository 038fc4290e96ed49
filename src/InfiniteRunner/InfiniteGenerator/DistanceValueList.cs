using System;
using System.Collections.Generic;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// A value that changes with distance, given as bands in order of distance. Before the first
    /// band the first start value holds, after the last band its end value. Distances mostly grow
    /// during a run, so the band last used is remembered and the search starts there.
    /// </summary>
    [Serializable]
    public class DistanceValueList
    {
        public List<DistanceValue> values = new List<DistanceValue>();

        private int currentIndex;

        public void Init()
        {
            values.Sort((a, b) => a.startDistance.CompareTo(b.startDistance));
            currentIndex = 0;
        }

        public float GetValue(float distance)
        {
            if (values.Count == 0)
            {
                return 0f;
            }

            if (currentIndex >= values.Count)
            {
                currentIndex = values.Count - 1;
            }

            // Forward while the next band has begun, back while the current one has not.
            while (currentIndex < values.Count - 1 && distance >= values[currentIndex + 1].startDistance)
            {
                currentIndex++;
            }
            while (currentIndex > 0 && distance < values[currentIndex].startDistance)
            {
                currentIndex--;
            }

            return values[currentIndex].GetValue(distance);
        }

        /// <summary>
        /// Min is the first band's start value and max the last band's end value, e.g. the slowest
        /// and the fastest forward speed.
        /// </summary>
        public void GetMinMaxValue(out float min, out float max)
        {
            if (values.Count == 0)
            {
                min = max = 0f;
                return;
            }

            min = values[0].startValue;
            max = values[values.Count - 1].endValue;
        }

        /// <summary>
        /// A new run starts looking from the first band again.
        /// </summary>
        public void ResetValues()
        {
            currentIndex = 0;
        }
    }

    /// <summary>
    /// One band: from startDistance to endDistance (-1: open-ended) the value goes from
    /// startValue to endValue when interpolate is set, and stays at startValue otherwise.
    /// </summary>
    [Serializable]
    public class DistanceValue
    {
        public float startDistance;
        public float startValue;
        public float endDistance;
        public float endValue;
        public bool interpolate;

        /// <summary>
        /// For the serializer, which fills the fields itself.
        /// </summary>
        private DistanceValue()
        {
        }

        public DistanceValue(float startDistance, float startValue, float endDistance, float endValue, bool interpolate)
        {
            this.startDistance = startDistance;
            this.startValue = startValue;
            this.endDistance = endDistance;
            this.endValue = endValue;
            this.interpolate = interpolate;
        }

        public float GetValue(float distance)
        {
            if (distance <= startDistance)
            {
                return startValue;
            }

            // Past a closed band its end value holds; an open band keeps its start value.
            if (endDistance >= 0f && distance >= endDistance)
            {
                return endValue;
            }

            if (!interpolate || endDistance < 0f || endDistance <= startDistance)
            {
                return startValue;
            }

            return startValue + (endValue - startValue) * (distance - startDistance) / (endDistance - startDistance);
        }
    }
}
