/*
 * Animates a UI Image each frame. It moves through an optional moveUpdate callback, spins about
 * rotationAxis at rotationAngle degrees per second, and blends its color between startColor and
 * endColor over colorTime seconds. colorAction chooses whether the color runs once, runs there and
 * back once, loops from the start, or goes back and forth. Setting rotationAngle or calling
 * SetColorValue restarts the matching animation, and the object needs an Image component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EffectImage : MonoBehaviour
{
	public enum ColorAction
	{
		ONE_SHOT	= 0,										//one shot
		ONE_SHOT_RETURN,										//return color and one shot
		LOOP,													//loop
		LOOP_RETURN												//repeat	return a-b
	}

	public bool	isRotationFinish;

	private float sumAngle;
	[SerializeField]
	private float mRotationAngle;
	/// <summary>
	/// The setter resets the accumulated angle and the finish flag, so a new speed restarts the
	/// spin from angle 0.
	/// </summary>
	public float rotationAngle
	{
		get
		{
			return mRotationAngle;
		}
		set
		{
			mRotationAngle	= value;
			sumAngle		= 0f;
			isRotationFinish= false;
		}
	}
	public Vector3 rotationAxis 									= Vector3.forward;
	public UnityAction<EffectImage> moveUpdate;

	[SerializeField]
	private Color mStartColor										= Color.white;
	[SerializeField]
	private Color mEndColor											= Color.white;
	public Color startColor
	{
		get
		{
			return mStartColor;
		}
	}
	public Color endColor
	{
		get
		{
			return mEndColor;
		}
	}
	/// <summary>
	/// Color change per second, (to - from) / colorTime. Example: white to clear over 2 seconds
	/// gives alpha -0.5 per second.
	/// </summary>
	private Color deltaColor										= Color.white;

	public ColorAction colorAction;

	[SerializeField]
	private float mColorTime;
	public float colorTime
	{
		get
		{
			return mColorTime;
		}
	}
	private float colorElapsedTime;
	private bool isColorReturn;
	private bool isColorFinish;

	void Start ()
	{
		deltaColor			= GetDeltaColor(mStartColor, mEndColor, mColorTime);

		// Clamps the speed to 360 degrees per second while keeping its sign; -720 becomes -360.
		if (Mathf.Abs(rotationAngle) > 360f)
		{
			rotationAngle	= 360f * rotationAngle / Mathf.Abs(rotationAngle);
		}
	}

	// Update is called once per frame
	void Update()
	{
		PositionUpdate();
		RotationUpdate();
		ColorUpdate();
	}

	private void PositionUpdate()
	{
		//position
		if (null != moveUpdate)
		{
			moveUpdate(this);
		}
	}

	private void RotationUpdate()
	{
		//rotation
		if (isRotationFinish)
		{
			return;
		}

		// A speed under 0.01 in size ends rotation until rotationAngle is set again.
		if (0.01f > Mathf.Abs(mRotationAngle))
		{
			isRotationFinish= true;
			return;
		}

		if (360f < sumAngle)
		{
			sumAngle	+= 360f * rotationAngle / Mathf.Abs(rotationAngle);
		}
		sumAngle += rotationAngle * Time.deltaTime;

		transform.localRotation	= Quaternion.AngleAxis(sumAngle, rotationAxis);
	}

	private void ColorUpdate()
	{
		//color
		if (isColorFinish)
		{
			return;
		}

		Image image = GetComponent<Image>();

		// Adds the per-second change scaled by this frame's time.
		image.color				+= deltaColor * Time.deltaTime;

		colorElapsedTime		+= Time.deltaTime;
		// Once colorTime has passed, the color snaps to its target for the chosen action. The
		// overshoot is kept in colorElapsedTime, so the next cycle stays on time.
		if (colorElapsedTime > mColorTime)
		{
			switch(colorAction)
			{
				case ColorAction.ONE_SHOT_RETURN:
					if (isColorReturn)
					{
						GetComponent<Image>().color		= mStartColor;
						isColorFinish					= true;
					}
					else
					{
						GetComponent<Image>().color		= mEndColor;
						isColorReturn					= true;
						deltaColor						= GetDeltaColor(mEndColor, mStartColor, mColorTime);
					}
					break;
				case ColorAction.LOOP:
					GetComponent<Image>().color			= mStartColor;
					break;
				case ColorAction.LOOP_RETURN:
					if (isColorReturn)
					{
						GetComponent<Image>().color		= mStartColor;
						deltaColor						= GetDeltaColor(mStartColor, mEndColor, mColorTime);
					}
					else
					{
						GetComponent<Image>().color		= mEndColor;
						deltaColor						= GetDeltaColor(mEndColor, mStartColor, mColorTime);
					}
					isColorReturn						= !isColorReturn;
					break;
				case ColorAction.ONE_SHOT:
				default:
					isColorFinish						= true;
					GetComponent<Image>().color			= mEndColor;
					break;
			}

			// Example: with colorTime 1 and an elapsed time of 1.03, the next cycle starts at
			// 0.03.
			colorElapsedTime	-= mColorTime;
		}
	}

	Color GetDeltaColor(Color from, Color to, float time)
	{
		Color deltaColor		= to - from;
		// With a colorTime of 0, the whole difference is returned as the change per second instead
		// of dividing by zero.
		if (0 == time)
		{
			return deltaColor;
		}
		else
		{
			return new Color(deltaColor.r / time,
				deltaColor.g / time,
				deltaColor.b / time,
				deltaColor.a / time);
		}
	}

	/// <summary>
	/// Sets the colors and duration, recomputes deltaColor, clears both flags and shows the start
	/// color, so the chosen color action plays again from the beginning.
	/// </summary>
	public void SetColorValue(Color setStartColor, Color setEndColor, float setColorTime)
	{
		mStartColor		= setStartColor;
		mEndColor		= setEndColor;
		mColorTime		= setColorTime;

		deltaColor		= GetDeltaColor(mStartColor, mEndColor, mColorTime);

		isColorFinish	= false;
		isColorReturn	= false;

		GetComponent<Image>().color	= mStartColor;
	}
}
