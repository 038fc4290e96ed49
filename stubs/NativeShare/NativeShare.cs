// Stands in for the phone's share sheet (the NativeShare plugin wrapper): prints what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void ShareDefault(int score, string characterName)
    {
        Engine.Print("Share: score " + score + " with " + characterName);
    }
}
