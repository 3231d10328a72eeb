using System.Collections.Generic;

/// <summary>
/// A part of the game state that SaveLoadManager saves and loads. OnLoad must dequeue exactly what
/// OnSave enqueued, in the same order and with the same types; HandlerID keys the data in the save.
/// </summary>
public interface SaveLoadHandler
{
    void OnSave(Queue<object> data);

    void OnLoad(Queue<object> data);

    string HandlerID();
}
