/*
 * Saves the savableText of the LocalizedText on this object and restores it by assigning text, one
 * string per handler queue under the object's UniqueId.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UniqueId))]
[RequireComponent(typeof(LocalizedText))]
public class SaveLoadText : MonoBehaviour, SaveLoadHandler
{
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        GetComponent<LocalizedText>().text = (string)data.Dequeue();
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(GetComponent<LocalizedText>().savableText);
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
