/// <summary>
/// What changed in an observable collection.
/// </summary>
public enum ObservableCollectionEvent
{
    Added,
    Removed,
    Cleared
}
