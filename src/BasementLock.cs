/// <summary>
/// Calls BasementLock on the camera controller's instance when the quest runs this action.
/// </summary>
public class BasementLock : QuestAction
{
    public override void Run()
    {
        RTSCameraController.instance.BasementLock();
    }
}
