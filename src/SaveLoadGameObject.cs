/*
 * Saves whether its GameObject is active and restores that state with SetActive, as a single bool
 * in the handler queue under the object's UniqueId.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UniqueId))]
public class SaveLoadGameObject : MonoBehaviour, SaveLoadHandler
{
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        gameObject.SetActive((bool)data.Dequeue());
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(gameObject.activeSelf);
    }

    string SaveLoadHandler.HandlerID()
    {
        return gameObject.GetUID();
    }

    void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    void Start()
    {

    }

	void Update ()
    {
		
	}
}
