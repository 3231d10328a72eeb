/*
 * Counts down a given number of seconds, filling a radial Image from 0 to 1 and showing the time
 * left as seconds and hundredths; when it finishes it hides itself and calls the stored callback,
 * unless Cancel cleared it first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ClockProgress : MonoBehaviour
{
    public Image    progress;
    public Text     text;

    System.Action   completeEvent;

    public void StartProgress( float time, System.Action completeCallback )
    {
        gameObject.SetActive( true );
        StartCoroutine( RadialProgress( time ) );
        completeEvent = completeCallback;
    }

    public void Cancel()
    {
        completeEvent = null;
        gameObject.SetActive( false );
    }

    IEnumerator RadialProgress( float time )
    {
        float rate = 1.0f / time;

        for( float i = 0; i < 1.0f; )
        {
            i += Time.deltaTime * rate;

            progress.fillAmount = i;

            // Time left in hundredths: time 3 and i 0.5 give 150, which shows as "01:50".
            int it = (int)( Mathf.Max( time * ( 1 - i ), 0 ) * 100 );

            int sec = it / 100;
            int dsec = it % 100;

            text.text = sec.ToString( "00" ) + ":" + dsec.ToString( "00" );

            yield return 0;
        }

        if( completeEvent != null )
        {
            gameObject.SetActive( false );
            completeEvent();
        }
    }
}
