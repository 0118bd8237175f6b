// Stand-in for the game's ad call: it shows no ad and logs one line.
using UnityEngine;

public static class AdManager
{
    public static void Ads()
    {
        Debug.Log("Ad call");
    }
}
