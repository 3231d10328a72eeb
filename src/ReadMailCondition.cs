/*
 * Tracks which sides of the page named like Page have been viewed, and holds once every required
 * side is seen. Face and Back choose the required sides. The viewed flags persist between calls
 * and through save and load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReadMailCondition : QuestCondition
{
    public readonly GameObject Page;

    public readonly bool Face = true;

    public readonly bool Back;

    private bool faceViewed;

    private bool backViewed;

    public bool CheckCondition(string pageName, bool faceSide)
    {
        // Other pages change no flag but still return the current result.
        if (pageName.Equals(Page.name))
        {
            if (faceSide)
            {
                faceViewed = true;
            }
            else
            {
                backViewed = true;
            }
        }
        // For example, with Face and Back both required, viewing the face returns false, and a
        // later view of the back returns true.
        return (!Face || faceViewed) && (!Back || backViewed);
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(faceViewed);
        data.Enqueue(backViewed);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        faceViewed = (bool)data.Dequeue();
        backViewed = (bool)data.Dequeue();
    }
}
