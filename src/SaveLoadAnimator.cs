/*
 * Saves and restores the parameter values of the Animator on the same object, under that object's
 * UniqueId. Saving writes a count and then name-value pairs. Loading reads that many pairs and
 * sets each parameter by name, so values still match if parameters are reordered.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(UniqueId))]
public class SaveLoadAnimator : MonoBehaviour, SaveLoadHandler
{
    /// <summary>
    /// Writes the parameter count, then a name and value per parameter; bools and triggers are
    /// saved as bools, and OnLoad skips the trigger values.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        Animator animator = GetComponent<Animator>();
        data.Enqueue(animator.parameterCount);
        foreach (var param in animator.parameters)
        {
            data.Enqueue(param.name);
            if(param.type == AnimatorControllerParameterType.Float)
            {
                data.Enqueue(animator.GetFloat(param.name));
            }
            else if(param.type == AnimatorControllerParameterType.Int)
            {
                data.Enqueue(animator.GetInteger(param.name));
            }
            else
            {
                data.Enqueue(animator.GetBool(param.name));
            }
        }
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        Animator animator = GetComponent<Animator>();
        int count = (int)data.Dequeue();
        // The post-decrement runs the loop count times, e.g. a count of 3 gives passes with 2, 1
        // and 0 left.
        while(count --> 0)
        {
            string id = (string)data.Dequeue();
            // The value is dequeued before the lookup, so the queue stays aligned even when the
            // parameter is unknown.
            object value = data.Dequeue();

            // The lookup is by name, so a parameter missing from the controller is only logged and
            // the other parameters still load.
            var parameter = animator.parameters.FirstOrDefault((p) => p.name == id);
            if(parameter != null)
            {
                if (parameter.type == AnimatorControllerParameterType.Float)
                {
                    animator.SetFloat(id, (float)value);
                }
                else if (parameter.type == AnimatorControllerParameterType.Int)
                {
                    animator.SetInteger(id, (int)value);
                }
                else if (parameter.type == AnimatorControllerParameterType.Bool)
                {
                    animator.SetBool(id, (bool)value);
                }
            }
            else
            {
                Debug.LogError("Parameter " + id + " not available");
            }
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return gameObject.GetUID();
    }

    void Awake()
    {
        SaveLoadManager.Handle(this);
    }

	void Start ()
    {
		
	}

	void Update ()
    {
		
	}
}
