/*
 * Holds a display name, skipass amount and high score, each with a type the caller chooses.
 */
using UnityEngine;


public class RestorePlayerData<T, X, Y>
{
    public RestorePlayerData()
    {

    }

    public T displayName { get; set; }
    public X skipassAmount { get; set; }
    public Y highscore { get; set; }

}
