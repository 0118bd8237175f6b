// Stand-in for the first-person kit that the game is built on: the player's hit points,
// the weapon list and each weapon's ammo, with only the members that the game's scripts use.
using System;
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100f;

    public void HealPlayer(float healAmount, bool silent)
    {
        hitPoints = Math.Min(hitPoints + healAmount, 100f);
    }
}

public class PlayerWeapons : MonoBehaviour
{
    public GameObject[] weaponOrder;
}

public class WeaponBehavior : MonoBehaviour
{
    public int ammo;
}
