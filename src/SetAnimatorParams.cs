/*
 * Walks the Animator's parameters and sets each one whose name is a key in Params, parsing the
 * string value by the parameter's type. Parameters whose names are not in Params are left alone.
 * For example, Params {"Open": "true"} with a Bool parameter named Open calls SetBool("Open",
 * true).
 */
using System.Collections.Generic;
using UnityEngine;

public class SetAnimatorParams : QuestAction
{
    public Animator Animator;

    public Dictionary<string, string> Params;

    public override void Run()
    {
        Animator.parameters.Modify(p =>
        {
            if (Params.ContainsKey(p.name))
            {
                var val = Params[p.name];
                if (p.type == AnimatorControllerParameterType.Trigger)
                {
                    // Triggers fire whatever the stored value is.
                    Animator.SetTrigger(p.name);
                }
                else if (p.type == AnimatorControllerParameterType.Bool)
                {
                    Animator.SetBool(p.name, bool.Parse(val));
                }
                else if (p.type == AnimatorControllerParameterType.Int)
                {
                    Animator.SetInteger(p.name, int.Parse(val));
                }
                else if (p.type == AnimatorControllerParameterType.Float)
                {
                    // Floats are parsed with the invariant culture, so "0.5" reads the same on
                    // every locale; bool.Parse and int.Parse use their defaults.
                    Animator.SetFloat(p.name, float.Parse(val, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        });
    }
}
