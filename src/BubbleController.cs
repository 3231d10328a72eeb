/*
 * Drives a speech-bubble widget with three kinds: action, conversation and thoughts. Each kind is
 * a child holding frame, middle, hard, icon and negative renderers. Init caches those renderers;
 * ShowBubble picks one kind, sets its icon and starts a cycle that Update plays each frame: fade
 * in over FadeTime, hold for the delay, fade out over FadeTime, then HideAll. SetAlpha only shows
 * the chosen kind while its access counter is positive and SetVisible allows it, so timing keeps
 * running while the bubble is invisible. Highlight children follow the importance level, and
 * clicks on a frame go to the Npc.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BubbleController : MonoBehaviour {
	public static float Scale = 50;

	public float FadeTime;
    public float ShowDelay;

	Npc m_Npc;

    /// <summary>
    /// Seconds left of fade-in; m_Hide is the same for fade-out, and m_Delay is the hold between
    /// them, where -1 means hold until HideBubble sets it to 0.
    /// </summary>
    float m_Show;
    float m_Hide;
    float m_Delay;
    /// <summary>
    /// Time the current fade began; the hold phase keeps resetting it so fade-out starts from t =
    /// 0.
    /// </summary>
    float m_StartTime;
	bool m_IsHidden;

	float m_AlphaKoeff;
	int m_Type;
    bool m_Interactive;
    bool m_IsVisible = true;
    int m_Importance = -1;

    public enum BubbleActions
    {
        Action = 0,
        Conversation = 1,
        Thoughts = 2,
        None = 3,
    }

    /// <summary>
    /// Per-kind reference counts from AddFlag and RemFlag; SetAlpha shows a kind only while its
    /// count is above zero, so a count at zero or below keeps it hidden.
    /// </summary>
    int m_AccessAction;

    int m_AccessConversation;

    int m_AccessThoughts;    

	/// <summary>
	/// Indexed by the BubbleActions value, 0 to 2; None (3) has no entry.
	/// </summary>
	CanvasRenderer[] m_Frame = new CanvasRenderer[3];
	CanvasRenderer[] m_Middle = new CanvasRenderer[3];
	CanvasRenderer[] m_Hard = new CanvasRenderer[3];
	CanvasRenderer[] m_Icon = new CanvasRenderer[3];
    CanvasRenderer[] m_Negative = new CanvasRenderer[3];

    /// <summary>
    /// Must run before any show or hide call, since HideAll and SetAlpha dereference these arrays.
    /// The kindTransforms order matches the enum values, so index i holds the renderers of kind i.
    /// </summary>
    public void Init(Npc _npc) {
        m_Npc = _npc;

        m_IsHidden = true;

		var transform_Action = transform.FindChild("action");
        var transform_Conversation = transform.FindChild("conversation");
        var transform_Thoughts = transform.FindChild("thoughts");

		Transform[] kindTransforms = { transform_Action, transform_Conversation, transform_Thoughts };

		for(int i=0; i<3; ++i) {
			m_Frame[i] = kindTransforms[i].FindChild("frame").GetComponent<CanvasRenderer>();
			m_Middle[i] = kindTransforms[i].FindChild("middle").GetComponent<CanvasRenderer>();
			m_Hard[i] = kindTransforms[i].FindChild("hard").GetComponent<CanvasRenderer>();
            m_Icon[i] = kindTransforms[i].FindChild("icon").GetComponent<CanvasRenderer>();
            m_Negative[i] = kindTransforms[i].FindChild("negative").GetComponent<CanvasRenderer>();
        }
        HideAll();
    }

    public void AddFlag(BubbleActions _flag) {
        switch (_flag) {
		case BubbleActions.Action:
			++m_AccessAction;
			break;

        case BubbleActions.Conversation:
			++m_AccessConversation;
			break;

        case BubbleActions.Thoughts:
			++m_AccessThoughts;
			break;
		}
    }

    /// <summary>
    /// Decrements with no floor, pairing with AddFlag as a reference count.
    /// </summary>
    public void RemFlag(BubbleActions _flag) {        
        switch (_flag) {
		case BubbleActions.Action:
			--m_AccessAction;
			break;

        case BubbleActions.Conversation:
			--m_AccessConversation;
			break;

        case BubbleActions.Thoughts:
			--m_AccessThoughts;
			break;
		}
    }

    /// <summary>
    /// Overwrites the count, replacing whatever AddFlag and RemFlag built up.
    /// </summary>
    public void SetFlag(BubbleActions _flag, int _value) {        
        switch (_flag) {
		case BubbleActions.Action:
			m_AccessAction = _value;
			break;

        case BubbleActions.Conversation:
			m_AccessConversation = _value;
			break;

        case BubbleActions.Thoughts:
			m_AccessThoughts = _value;
			break;
		}
    }

    // Update is called once per frame
    void Update () {
		if (m_IsHidden) {
			return;
		}
        
        // Phases run in order fade-in, hold, fade-out, each selected by its remaining time.
        // Example: FadeTime 0.5 and a quarter second into fade-in gives t = 0.5, and SmoothStep(0,
        // 1, 0.5) gives alpha 0.5.
        if (m_Show > 0) {
            m_Show -= Time.deltaTime;

            var timeFromStart = (Time.time - m_StartTime) / FadeTime;
                
            SetAlpha(Mathf.SmoothStep(0, 1, timeFromStart));
        } else if (m_Delay > 0) {
            SetAlpha(1);
            m_Delay -= Time.deltaTime;
            m_StartTime = Time.time;
        } else if( m_Delay == -1 ) {
            SetAlpha(1);
            m_StartTime = Time.time;
        } else {
            // Fade-out measures from m_StartTime, which the hold phase kept current; SmoothStep
            // clamps t past 1, giving alpha 0.
            if (m_Hide > 0) {
                m_Hide -= Time.deltaTime;
                
                var timeFromStart = (Time.time - m_StartTime) / FadeTime;
                
                SetAlpha(Mathf.SmoothStep(1, 0, timeFromStart));
            } else {
                HideAll();
            }
        }
	}

	void OnDestroy() {
	}

    /// <summary>
    /// Ends only the hold phase; a fade-in still running finishes before fade-out begins.
    /// </summary>
    public void HideBubble() {
        m_Delay = 0;
    }

    /// <summary>
    /// A _delay of -2 or lower means use ShowDelay, -1 holds until HideBubble, and other values are
    /// seconds of hold. important picks the highlight: 1 is the middle effect, 0 is the hard
    /// effect, and any other value is none.
    /// </summary>
    public void ShowBubble(BubbleActions _action, Sprite _sprite, float _delay = -2, bool _negative = false, int important = -1) {
        HideAll();

        // HideAll runs first, so None or a null sprite leaves every bubble hidden; None keeps the
        // last kind, since it has no renderers.
        if (_action == BubbleActions.None || _sprite == null) {
            return;
        }
        m_Type = (int)_action;

        // The frame and negative images are alternative backgrounds for the chosen kind.
        m_Frame[m_Type].GetComponent<Image>().enabled = !_negative;
        m_Negative[m_Type].GetComponent<Image>().enabled = _negative;

        m_Importance = important;
        UpdateInteractive();
        SetIcon(_sprite, _delay);
    }
    public void ActionBubble(Sprite _sprite, float _delay = -2) {
        ShowBubble(BubbleActions.Action, _sprite, _delay);
    }
    public void ConversationBubble(Sprite _sprite, float _delay = -2) {
        ShowBubble(BubbleActions.Conversation, _sprite, _delay);
    }
    public void ThoughtsBubble(Sprite _sprite, float _delay = -2) {
        ShowBubble(BubbleActions.Thoughts, _sprite, _delay);
    }


    public void SetInteractive(bool _interactive) {
        if (m_Interactive == _interactive) {
            return;
        }
        m_Interactive = _interactive;
        UpdateInteractive();
    }
    void UpdateInteractive() {
        EnableInteractiveEffect(m_Type, m_Interactive);
    }
    /// <summary>
    /// Needs all three effect children, or nothing is toggled; interactive_effect sits under the
    /// kind transform, the parent of middle.
    /// </summary>
    void EnableInteractiveEffect(int type, bool value) {
        var effect_m = m_Middle[type].transform.FindChild("effect");
        var effect_h = m_Hard[type].transform.FindChild("effect");
        var effect_i = m_Middle[type].transform.parent.FindChild("interactive_effect");

        if (!effect_m || !effect_h || !effect_i) {
            return;
        }

        effect_m.gameObject.SetActive(value && m_Importance == 1);
        effect_h.gameObject.SetActive(value && m_Importance == 0);
        effect_i.gameObject.SetActive(value && (m_Importance == 1 || m_Importance == 0));
    }

	void SetIcon(Sprite _sprite, float _delay = -2) {
        m_Show = FadeTime;
        // At -2 or below this falls back to ShowDelay; -1 and positive values pass through.
        m_Delay = (_delay <= -2) ? ShowDelay : _delay;
		
		m_Icon[m_Type].GetComponent<Image>().sprite = _sprite;

		m_Hide = FadeTime;

		m_StartTime = Time.time;
		
		m_IsHidden = false;
	}

	/// <summary>
	/// Resets every kind and all timers and marks the bubble hidden, which stops Update; access
	/// counters, importance and the interactive flag are kept.
	/// </summary>
	void HideAll() {
		for(int i=0; i<3; ++i) {
			m_Frame[i].SetAlpha(0);
            m_Frame[i].gameObject.SetActive(false);
			m_Middle[i].SetAlpha(0);
			m_Hard[i].SetAlpha(0);
			m_Icon[i].SetAlpha(0);
            m_Negative[i].SetAlpha(0);
            EnableInteractiveEffect(i, false);
        }

        m_Show = 0;
        m_Delay = 0;
        m_Hide = 0;
        m_AlphaKoeff = 0;

        m_IsHidden = true;
    }

	/// <summary>
	/// Stores the coefficient even when hidden so SetVisible can restore it; the frame object is
	/// deactivated at alpha 0.
	/// </summary>
	void SetAlpha(float _koeff) {
        m_AlphaKoeff = _koeff;

        bool enable =
            ((BubbleActions)m_Type == BubbleActions.Action && m_AccessAction > 0) ||
            ((BubbleActions)m_Type == BubbleActions.Conversation && m_AccessConversation > 0) ||
            ((BubbleActions)m_Type == BubbleActions.Thoughts && m_AccessThoughts > 0);

        bool show = m_IsVisible && enable;
        if (show) {
            m_Frame[m_Type].SetAlpha(m_AlphaKoeff);
            m_Frame[m_Type].gameObject.SetActive((m_AlphaKoeff > 0));
            m_Middle[m_Type].SetAlpha(m_AlphaKoeff);
            m_Hard[m_Type].SetAlpha(m_AlphaKoeff);
            m_Icon[m_Type].SetAlpha(m_AlphaKoeff);
            m_Negative[m_Type].SetAlpha(m_AlphaKoeff);
        } else {
            m_Frame[m_Type].SetAlpha(0);
            m_Frame[m_Type].gameObject.SetActive(false);
            m_Middle[m_Type].SetAlpha(0);
            m_Hard[m_Type].SetAlpha(0);
            m_Icon[m_Type].SetAlpha(0);
            m_Negative[m_Type].SetAlpha(0);
            EnableInteractiveEffect(m_Type, false);
        }
    }

    /// <summary>
    /// Re-applies the last alpha at once, because a hidden bubble's Update returns early.
    /// </summary>
    public void SetVisible(bool _value) {
        m_IsVisible = _value;
        SetAlpha(m_AlphaKoeff);
    }

    /// <summary>
    /// Looks for the one of the three frames hit by the pointer raycast and handles only the first
    /// match. When the Npc accepts the click, the highlight is turned off and the first Animator
    /// among the children gets the clicked trigger.
    /// </summary>
    public void OnClick(BaseEventData eventData) {
        if (!m_Interactive) {
            return;
        }
        foreach (var frame in m_Frame) {
            var ped = eventData as PointerEventData;
 			if (ped.pointerCurrentRaycast.gameObject.Equals(frame.gameObject)) {
                if (m_Npc.OnClickBubble(frame.transform.position)) {
                    EnableInteractiveEffect(m_Type, false);
                    var animator = GetComponentInChildren<Animator>();
                    if (animator) {
                        animator.SetTrigger("clicked");
                    }
                }
                break;
			}
 		}
    }
}
