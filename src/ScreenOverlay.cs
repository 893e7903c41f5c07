/*
 * Each fade tweens the overlay's alpha from its current value over _fadeTime, in unscaled time.
 */
using System.Collections;
using UnityEngine;

// The black overlay over every scene (under App, kept across scenes). Callers yield its fades.
public class ScreenOverlay : MonoBehaviour
{
    [SerializeField]
    private UIWidget _overlay;

    [SerializeField]
    private float _fadeTime = 0.5f;

    private void Awake()
    {
        _overlay.alpha = 0f;
        _overlay.gameObject.SetActive(false);
    }

    public IEnumerator FadeToBlack()
    {
        return Fade(1f);
    }

    public IEnumerator FadeFromBlack()
    {
        return Fade(0f);
    }

    private IEnumerator Fade(float alpha)
    {
        _overlay.gameObject.SetActive(true);
        float from = _overlay.alpha;
        // Unscaled delta keeps fades moving when Time.timeScale is 0.
        for (float t = 0f; t < _fadeTime; t += Time.unscaledDeltaTime)
        {
            _overlay.alpha = Mathf.Lerp(from, alpha, t / _fadeTime);
            yield return null;
        }

        _overlay.alpha = alpha;
        // The overlay stays active only while it is not fully clear, so fading from black switches
        // it off at the end.
        _overlay.gameObject.SetActive(alpha > 0f);
    }
}
