/*
 * Holds an Npc array fixed at construction, plus a settable rented flag.
 */
using UnityEngine;

public class NpcAd
{
    public NpcAd(Npc[] _npc)
    {
        Npc = _npc;
    }
    public Npc[] Npc { get; private set; }
    public bool rented { get; set; }

    public void Update()
    {

    }
}
