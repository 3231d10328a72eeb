/// <summary>
/// Calls BasementUnlock on the camera controller's instance when the quest runs this action.
/// </summary>
public class BasementUnlock : QuestAction
{
    public override void Run()
    {
        RTSCameraController.instance.BasementUnlock();
    }
}
