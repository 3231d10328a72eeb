/*
 * Keeps a list of npc ads, each built from an npc group. Ads can be removed directly or by npc
 * array; in the second case an ad is dropped when each of its npcs matches some given npc by Data,
 * so an ad with no npcs is always dropped.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class NPCRespawnController : BehaviourSingleton<NPCRespawnController>
{
    private List<NpcAd> m_NpcAds = new List<NpcAd>();
    public Transform[] AllNpcs;
    public IEnumerable<NpcAd> ads{get {return m_NpcAds;}}
    // Use this for initialization
    void Start()
    {

    }

    public void AddToList(Npc[] _npc)
    {
        m_NpcAds.Add(new NpcAd(_npc));
    }

    public void RemFromList(NpcAd _ad)
    {
        m_NpcAds.Remove(_ad);
    }

    public void RemFromList(Npc[] _npc)
    {
        m_NpcAds.RemoveAll(ad =>
        {
            foreach (var n in ad.Npc)
            {
                if (!_npc.Any(_n => _n.Data.Equals(n.Data)))
                    return false;
            }
            return true;
        });

    }
    // Update is called once per frame
    void Update()
    {
    }
}
