/// <summary>
/// Swaps the skeleton data asset on Animation, then calls Reset on it.
/// </summary>
public class SetSkeletonData : QuestAction
{
    public SkeletonAnimation Animation;

    public SkeletonDataAsset Data;

    public override void Run()
    {
        Animation.skeletonDataAsset = Data;
        Animation.Reset();
    }
}
