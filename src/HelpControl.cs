/*
 * Cycles through a set of help slides so that only one is shown at a time, wrapping around at both
 * ends.
 */
using UnityEngine;

public class HelpControl : MonoBehaviour
{
    [SerializeField] private GameObject[] _infoSlides;
    /// <summary>
    /// Starts at 0, so slide 0 is treated as the one on screen before the first call.
    /// </summary>
    private int _slideIndex;

    public void ChangeSlide(bool fordward)
    {
        if (fordward)
        {
            _slideIndex = _slideIndex + 1;

            // With 3 slides, moving forward from index 2 gives 3, which equals the length. The
            // index wraps to 0, slide 0 is shown and slide 2 is hidden. Backward from 0 wraps the
            // same way to 2.
            if (_slideIndex == _infoSlides.Length)
            {
                _slideIndex = 0;
                _infoSlides[_slideIndex].SetActive(true);
                _infoSlides[_infoSlides.Length - 1].SetActive(false);
            }
            else
            {
                _infoSlides[_slideIndex].SetActive(true);
                _infoSlides[_slideIndex - 1].SetActive(false);
            }
        }
        else
        {
            _slideIndex = _slideIndex - 1;

            if(_slideIndex < 0)
            {
                _slideIndex = _infoSlides.Length - 1;
                _infoSlides[_slideIndex].SetActive(true);
                _infoSlides[0].SetActive(false);
            }
            else
            {
                _infoSlides[_slideIndex].SetActive(true);
                _infoSlides[_slideIndex + 1].SetActive(false);
            }
        }
    }
}
