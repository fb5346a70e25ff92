/*
 * Twinkles the stars one at a time without end. It picks a random star, fades its alpha to 1 over
 * half of twinkleTime, then back to 0 over the other half, then picks the next star from the
 * fade-out's completion.
 */
using UnityEngine;

public class TwinkleStars : MonoBehaviour {

	public RectTransform[] stars;
	/// <summary>
	/// Duration of one full twinkle; 0.5 gives 0.25 s to fade in and 0.25 s to fade out.
	/// </summary>
	public float twinkleTime = 0.5f;

	RectTransform pervStar;
	
	// Use this for initialization
	void Start () {
		TwinkleNext();
	}
	void TwinkleNext()
	{
		// A repeat of the previous star moves to the next index with wrap-around. For example,
		// with 3 stars and previous index 2, a draw of 2 becomes 0. With a single star, the same
		// star twinkles every time.
		int idx = Random.Range(0, stars.Length); 
		// 前と同じ星になってしまう場合は、次に
		if(pervStar != null && stars[idx] == pervStar) 
		{
			idx = (idx + 1) % stars.Length;
		}

		RectTransform target = stars[idx];
		pervStar = target;
		alphaTo1(target);
	}
	
	void alphaTo1(RectTransform target)
	{
		LeanTween.alpha(target, 1.0f, twinkleTime/2).setOnComplete(() => { alphaTo0(target); }); 
	}
	
	void alphaTo0(RectTransform target)
	{
		LeanTween.alpha(target, 0.0f, twinkleTime/2).setOnComplete(TwinkleNext); 
	}	
}
