/*
 * Each frame, writes the low-pass filter's cutoff frequency, rounded to a whole number, into a UI
 * text.
 */
namespace EasyMuffledSound.Samples
{
	using UnityEngine;
	using UnityEngine.UI;


	public class CutoffViewer : MonoBehaviour
	{
		[SerializeField]
		AudioLowPassFilter	_lowPassFilter;
		[SerializeField]
		Text	_cutoffText;


		void Update()
		{
			_cutoffText.text = Mathf.RoundToInt(_lowPassFilter.cutoffFrequency).ToString();
		}
	}
}
