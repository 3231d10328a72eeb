/*
 * Plays the movie texture on this mesh together with its audio, and loads the main_menu scene once
 * the movie is no longer playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoVideo: MonoBehaviour
{
    private MovieTexture m_Movie;
    private bool m_MovieStarted;

    private void Start()
    {
        m_Movie = GetComponent<MeshRenderer>().material.mainTexture as MovieTexture; 
        m_Movie.Play();
        GetComponent<AudioSource>().Play();
        m_MovieStarted = true;
    }

    private void Update()
    {
        if (m_MovieStarted && !m_Movie.isPlaying)
        {
            // The movie is paused before the scene load is requested.
            m_Movie.Pause();
            SceneManager.LoadScene("main_menu");
        }
    }
	}
