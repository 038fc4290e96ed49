using UnityEngine;

namespace InfiniteRunner.Game
{
    /// <summary>
    /// Tracks start and length of a timed power-up so a restart can carry over the remaining time.
    /// </summary>
    public class CoroutineData
    {
        public float startTime;
        public float duration;

        public CoroutineData()
        {
            startTime = 0;
            duration = 0;
        }

        public void CalcuateNewDuration()
        {
            //the new coroutine start counting from 0 and calculates its end time from the moment its called.
            //this leads to erroneous behaviour in the ui which excepts the power-up to end after 
            //duration = #new duration - (time since start #old duration)
            duration -= Time.time - startTime;
        }
    }
}
