/*
 * Gives each balance asset subclass a static instance, which points to the asset each time it is
 * enabled.
 */
using UnityEngine;

public class BalanceSingleton<T> : BalanceObject where T : BalanceSingleton<T>
{
    public static T instance { get; private set; }


    protected override void OnEnable()
    {
        base.OnEnable();
        instance = (T)this;
    }

    public virtual void Init() {}
}
