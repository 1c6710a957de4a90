/*
 * Shows frames per second averaged over each one-second window, and flashes a warning image when
 * the running average drops below 30. The warning is set to full opacity and then fades out over
 * about two seconds. With AutoPause set, the editor is paused once, halfway through that fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour 
{
    private float frameCount = 0;
	private float updateRate = 1.0f;  // 1 update per second

	private float dt = 0.0f;
	private float fps = 0.0f;
	[SerializeField]
	private Text fpsCounterText;

	private float currentDecayTime;
	private float timeTakenToDecay = 2.0f;
	private bool decay = false;

	[SerializeField]
	private Image FPSWarning;
	private bool autoPause = false;
	
	public bool AutoPause                                                                     
	{           
		get                                                 
		{                                                           
			return autoPause;                             
		}                                                           
		set                                                 
		{                                                           
			autoPause = value;
		}                                                           
	}

	void Start ()
	{
	}

	void Update ()
	{
        ++frameCount;
		dt += Time.deltaTime;

        // Averages over the window so far, so the warning reacts within a second rather than
        // waiting for the window to close.
        float tmpFPS = frameCount / dt;

        if ( dt > 1.0 / updateRate )
		{
			fps = frameCount / dt ;
            frameCount = 0;
            // Subtracting one window rather than zeroing keeps the leftover time, e.g. a dt of
            // 1.02 leaves 0.02 for the next window.
            dt -= 1.0f / updateRate;

            if( fpsCounterText ) fpsCounterText.text = "FPS: " + fps.ToString();
        }

        // While the average stays below 30 this restarts the fade each frame, holding the warning
        // opaque.
        if( tmpFPS < 30 )
		{
			if( FPSWarning )
			{
				FPSWarning.color = new Vector4( FPSWarning.color.r , FPSWarning.color.g, FPSWarning.color.b, 1 );
                currentDecayTime = 0.0f;
                decay = true;
			}
		}

        if ( decay )
        {
			currentDecayTime += Time.deltaTime;
			// Lerps from the current alpha each frame, so the fade runs faster than linear and
			// reaches zero when currentDecayTime hits timeTakenToDecay.
			float alphaVal = Mathf.Lerp( FPSWarning.color.a, 0.0f, currentDecayTime/timeTakenToDecay );
			FPSWarning.color = new Vector4( FPSWarning.color.r , FPSWarning.color.g, FPSWarning.color.b, alphaVal );
            if( autoPause )
            {
                if( currentDecayTime > (timeTakenToDecay * 0.5f) )
                {
                    autoPause = false;
                    Debug.Break();
                }
            }
            if ( currentDecayTime > timeTakenToDecay )
            {
                decay = false;
            }
        }
	}
}
