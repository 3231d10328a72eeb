using UnityEngine;
using UnityEngine.UI;
using ActionUI;

public class CutsceneStart : MonoBehaviour
{
    public GameObject AnyKeyText;
    public TextMesh LetterText;

    public float SkipDelay;
    public Text Skip;
    public Text SkipTimer;

    private Animator anim;
    private bool m_Started;

    private float m_SkipDelay;
    private float m_PreSkipDelay = 1f;

    // Use this for initialization
    private void Start () {
        anim = GetComponent<Animator>();
        AnyKeyText.SetActive(true);
    }
	
	// Update is called once per frame
	private void Update () {
        // Holding keys after the start first spends a one second grace, then counts down
        // SkipDelay. Releasing all keys resets the countdown but not the grace.
        if (Input.anyKey)
        {
            if (m_Started)
            {
                if (m_PreSkipDelay > 0)
                {
                    m_PreSkipDelay -= Time.deltaTime;
                    return;
                }

                if (m_SkipDelay > 0)
                {
                    Skip.gameObject.SetActive(true);
                    SkipTimer.gameObject.SetActive(true);

                    // Example: SkipDelay 2 shows 3 at first, then 2 once fewer than 1.5 seconds
                    // remain.
                    SkipTimer.text = Mathf.RoundToInt(m_SkipDelay + 1).ToString();

                    // Unscaled time keeps the countdown running at timeScale 0, while the grace
                    // uses scaled time.
                    m_SkipDelay -= Time.unscaledDeltaTime;
                }
                else
                {
                    OnAnimationFinish();

                    Skip.gameObject.SetActive(false);
                    SkipTimer.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            m_SkipDelay = SkipDelay;
            Skip.gameObject.SetActive(false);
            SkipTimer.gameObject.SetActive(false);

        }


        // The first press starts the animation. Held-key handling begins on the next frame, since
        // m_Started is set after that check.
        if (Input.anyKeyDown)
        {
            if (!m_Started)
            {
                m_Started = true;
                anim.SetTrigger("change");
                AnyKeyText.SetActive(false);
           
            }
        }
	}

    /// <summary>
    /// The enabled check makes the scene load happen once, however often this is called.
    /// </summary>
    public void OnAnimationFinish()
    {
        if (!enabled)
            return;

        SaveLoadController.instance.LoadSceneAsync("main_screen");
        enabled = false;
    }

    public void UpdateLetterText()
    {
        LetterText.text = LC.T(8924);
        LetterText.GetComponent<WrappedTextMesh>().FitToWidth();
    }
}
