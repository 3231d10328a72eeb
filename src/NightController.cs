/*
 * Each frame sets the animator's "day" flag when the hour lies in [dawn, sundown): with 6 and 20,
 * hour 19 is day, 20 night.
 */
using UnityEngine;

public class NightController : MonoBehaviour
{

    public Animator m_Animator;

    // Update is called once per frame
    void Update()
    {
        System.DateTime date = BehaviourSingleton<TimeManager>.instance.DateTime;
        bool day = date.Hour >= BalanceSingleton<GameSettings>.instance.m_DawnHour && date.Hour < BalanceSingleton<GameSettings>.instance.m_SundownHour;
        m_Animator.SetBool("day", day);
    }
}
