/*
 * Drives simple UI effects on a configured set of GameObjects, chosen by _type when Play is
 * called: moving and fading one object, switching objects on and off, fading, sliding or bouncing,
 * rotating, scaling, and cycling sprites. Each effect runs as a coroutine that does one step,
 * waits, then starts a fresh copy of itself with the updated running value and ends. Progress is
 * therefore carried in parameters and in fields such as _updatetime, flg, flg2 and texStep.
 * Several effects call ExeNextAnimation when they reach their end value, which plays every
 * SimpleAnimation in scripts and so chains effects across components. Play must run after objects,
 * obj and textures are filled in, and calling it again starts a second chain beside the first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One component holds one effect; the public fields below are shared by all effect types, and each
/// type reads them differently, as noted per field and method.
/// </summary>
public class SimpleAnimation : MonoBehaviour
{
    public enum ANIMATION_TYPE { MOVE, FLASHING, TRANSMISSIVE, MOVEBOUND, ROTATE, SCALE, TEXTURE_CHANGE};
    public enum DIRECTION { RIGHT, LEFT,UP ,DOWN};
    public enum POSITION{ X,Y,Z};
    public enum SCALE{ X, Y,BOTH};
    /// <summary>
    /// Selects which coroutine Play starts; it is read only there.
    /// </summary>
    public ANIMATION_TYPE _type;
    /// <summary>
    /// UP and DOWN choose the direction for MOVE and TRANSMISSIVE; TransMissive also rewrites this
    /// field when it loops, so the value set in the scene changes at runtime.
    /// </summary>
    public DIRECTION _objDirection = DIRECTION.DOWN;
    /// <summary>
    /// Chooses the axis branch in MoveBound and Rotate; Z does nothing in MoveBound and X does
    /// nothing in Rotate.
    /// </summary>
    public POSITION _objPosition = POSITION.Y;
    /// <summary>
    /// Chooses which scale axis Scale writes.
    /// </summary>
    public SCALE _objScale = SCALE.BOTH;
    /// <summary>
    /// Target of MOVE and TEXTURE_CHANGE; it needs an Image component, since both read or write it.
    /// </summary>
    public GameObject obj;

    /// <summary>
    /// Cached from obj by Play for MOVE only; Move dereferences both, so Move has to be started
    /// through Play.
    /// </summary>
    private Transform trans;
    private Image img;
    
	/// <summary>
	/// Sprites cycled by ImageChange; it must hold at least one entry, because the first step reads
	/// textures[0].
	/// </summary>
	public List<Sprite> textures = new List<Sprite>();
	/// <summary>
	/// Objects animated by every type except MOVE and TEXTURE_CHANGE; MOVEBOUND reads objects[0] in
	/// Play, so the list must not be empty for that type.
	/// </summary>
	public List<GameObject> objects = new List<GameObject> ();
	/// <summary>
	/// Components played by ExeNextAnimation once this effect reaches its end value.
	/// </summary>
	public List<SimpleAnimation> scripts = new List<SimpleAnimation> ();
   
    /// <summary>
    /// MOVE only: _moveSpeed is the distance per 0.1 s step, and _moveTime is the number of seconds
    /// in one leg before the direction flips; both are whole numbers.
    /// </summary>
    public int _moveSpeed,_moveTime;
    /// <summary>
    /// Seconds elapsed in the current Move leg, advanced in 0.1 s steps.
    /// </summary>
    private float _updatetime;
    /// <summary>
    /// Move state: flg true moves up and false moves down; flg2 false raises alpha and true lowers
    /// it.
    /// </summary>
    private bool flg,flg2;
    /// <summary>
    /// Step counter for ImageChange; nothing resets it, so a second Play continues the bounce from
    /// where the last run stopped.
    /// </summary>
    private int texStep;
    /// <summary>
    /// Tuning values whose meaning depends on the effect: _value is the per-step increment for
    /// TRANSMISSIVE, MOVEBOUND, Z rotation and SCALE; _value_2 is a base position or bounce range;
    /// _maxValue and _minValue are end values; _flashingTime is the wait in Flashing and
    /// ImageChange. For MOVEBOUND, Play overwrites _maxValue.
    /// </summary>
    public float _flashingTime,_value,_value_2,_maxValue,_minValue;
    /// <summary>
    /// Pause before a Z rotation restarts in isAll mode; zero skips the wait.
    /// </summary>
    public float _loopWaitTime;
    /// <summary>
    /// loop repeats effects; isAll gives every object one shared value instead of a staggered value
    /// per index; isRotate adds Y rotation to the Y bounce; isMove moves objects as they fade;
    /// isBound selects the ping-pong variants of MOVEBOUND and SCALE.
    /// </summary>
    public bool loop,isAll,isRotate,isMove,isBound;

	/// <summary>
	/// Drops the object references and empties the lists when the component is destroyed.
	/// </summary>
	void OnDestroy(){
		obj = null;
        trans = null;
        img = null;
	    textures.Clear();
		objects.Clear ();
		scripts.Clear ();
	}
    
    /// <summary>
    /// Starts the coroutine for _type. Nothing stops an effect that is already running, so repeated
    /// calls run chains side by side, each advancing the same objects.
    /// </summary>
    public void Play()
    {
        switch (_type)
        {
            case ANIMATION_TYPE.MOVE:
                {
                    // MOVE starts upward only when _objDirection is UP; any other value starts
                    // downward.
                    flg = _objDirection == DIRECTION.UP ? true : false;
                    trans = obj.GetComponent<Transform>();
                    img = obj.GetComponent<Image>();
                    StartCoroutine(Move());
                }
                break;
            case ANIMATION_TYPE.FLASHING:
                {
                    StartCoroutine(Flashing());
				}
                break;
            case ANIMATION_TYPE.TRANSMISSIVE:
                {
                    // The fade starts fully transparent for UP and fully opaque for DOWN.
                    StartCoroutine(TransMissive(_objDirection == DIRECTION.UP ? 0 : 1));
                }
                break;
            case ANIMATION_TYPE.MOVEBOUND:
                {
                    // Sets the MOVEBOUND end distance from the first object's starting x and
                    // _value_2. For example, x -300 and _value_2 20 give _maxValue 280; at _value
                    // 10 this is reached after 28 frames, when the objects have moved from -300 to
                    // -20.
                    _maxValue = Mathf.Abs(objects[0].transform.localPosition.x)-Mathf.Abs(_value_2);
                    StartCoroutine(MoveBound(0));
                }
                break;
            case ANIMATION_TYPE.ROTATE:
                {
                    StartCoroutine(Rotate(0));
                }
                break;
            case ANIMATION_TYPE.SCALE:
                {
                    StartCoroutine(Scale(0));
                }
                break;
            case ANIMATION_TYPE.TEXTURE_CHANGE:
                {
                    StartCoroutine(ImageChange(0));
                }
                break;
        }
    }

    /// <summary>
    /// Moves obj vertically by _moveSpeed and changes its alpha by 0.05 every 0.1 s, reversing
    /// direction every _moveTime seconds. Each step starts the next one, so it runs until the
    /// coroutines are stopped.
    /// </summary>
    IEnumerator Move()
    {
        // When flg is true a negative speed is subtracted, so y rises; when false, y falls.
        trans.localPosition = new Vector2(trans.localPosition.x, trans.localPosition.y - (flg ? -_moveSpeed : _moveSpeed));
        // When flg2 is false, -0.05 is subtracted and alpha rises; the clamp keeps alpha between 0
        // and 1.
        img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.Clamp(img.color.a - (flg2 ? 0.05f : -0.05f),0,1));
        yield return new WaitForSeconds(0.1f);
        _updatetime += 0.1f;
        // _moveTime / 2 is integer division, so _moveTime 3 flips the fade at 1 s, not 1.5 s.
        // Approximately is used because repeated 0.1 additions may not land exactly on whole
        // numbers.
        if (Mathf.Approximately(_updatetime, _moveTime / 2))
        {
            flg2 = !flg2;
        }
        // At the end of a leg the timer resets, movement reverses and flg2 returns to its starting
        // value, so each leg fades in until its midpoint and out after it.
        if (Mathf.Approximately(_updatetime, _moveTime))
        {
            _updatetime = 0;
            flg = !flg;
            flg2 = !flg2;
        }
        StartCoroutine(Move());
    }

    /// <summary>
    /// In isAll mode every object is toggled on each call. Otherwise the first inactive object is
    /// switched on at each step, so objects appear one by one in list order.
    /// </summary>
    IEnumerator Flashing()
    {
        if (isAll)
        {
            // Toggling keeps objects that start in different states out of phase with each other.
            foreach (GameObject obj in objects)
            {
                obj.SetActive(!obj.activeInHierarchy);
            }
            // Without loop, isAll toggles once and stops.
            if (loop)
            {
                yield return new WaitForSeconds(_flashingTime);
                StartCoroutine(Flashing());
            }
        }
        else
        {
            foreach (GameObject obj in objects)
            {
                // activeInHierarchy also reflects the parents, so an object under an inactive
                // parent counts as inactive here.
                if (!obj.activeInHierarchy)
                {
                    obj.SetActive(true);
                    // After each activation the coroutine restarts and scans from the start of the
                    // list again.
                    yield return new WaitForSeconds(_flashingTime);
                    StartCoroutine(Flashing());
                    yield break;
                }
            }
            // Reached only when every object is active; without loop, the effect stops here with
            // all objects shown.
            if (loop)
            {
                foreach (GameObject obj in objects)
                {
                    obj.SetActive(false);
                }
                yield return new WaitForSeconds(_flashingTime);
                StartCoroutine(Flashing());
            }
        }
    }

    /// <summary>
    /// Fades objects toward _maxValue (UP) or _minValue (DOWN) by _value per frame, carrying the
    /// running alpha in the parameter. The direction is read from the field on each call, so a loop
    /// that flips the field reverses the fade on the next step.
    /// </summary>
    IEnumerator TransMissive(float alpha)
    {

        switch (_objDirection)
        {
            case DIRECTION.UP:
                {
                    // With an empty list, the completion check inside the loop is never reached,
                    // so the UP fade reschedules itself every frame without end.
                    if (isAll)
                    {
                        // In isAll mode every object shares one alpha and the effect completes once
                        // the last object shows that alpha at _maxValue.
                        alpha += _value;
                        for (int i = 0; i < objects.Count; i++)
                        {
                            Image img = objects[i].GetComponent<Image>();
                            img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);

                            if (isMove)
                            {
                                // isMove slides each object up 60 units to _value_2 as its alpha
                                // rises from 0 to 1; for example, alpha 0.5 places it at _value_2
                                // - 30.
                                objects[i].GetComponent<Transform>().localPosition = new Vector2(objects[i].GetComponent<Transform>().localPosition.x, Mathf.Lerp(_value_2 - 60, _value_2, img.color.a));
                            }
                            /** Alpha最大値に達した場合次のアニメーション **/
                            if (alpha >= _maxValue && i == objects.Count - 1)
                            {
                                // The next components are played before the loop's 2 s pause; loop
                                // then fades back down from the current alpha.
                                ExeNextAnimation();
                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    _objDirection = DIRECTION.DOWN;
                                    StartCoroutine(TransMissive(alpha));
                                }
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        // In staggered mode each later object lags 0.3 behind. With _minValue 0,
                        // _maxValue 1, alpha 0.5 and three objects, the alphas are 0.5, 0.2 and 0.
                        alpha += _value;
                        for (int i = 0; i < objects.Count; i++)
                        {
                            Image img = objects[i].GetComponent<Image>();
                            img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.Clamp(alpha - i * 0.3f, _minValue, _maxValue));
                            if (isMove)
                            {
                                objects[i].GetComponent<Transform>().localPosition = new Vector2(objects[i].GetComponent<Transform>().localPosition.x, Mathf.Lerp(_value_2 - 60, _value_2, img.color.a));
                            }
                            /** Alpha最大値に達した場合次のアニメーション **/
                            if (alpha - i * 0.3f >= _maxValue && i == objects.Count - 1)
                            {
                                // Completion waits for the last object; with three objects and
                                // _maxValue 1, the running alpha must reach 1.6.
                                ExeNextAnimation();
                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    _objDirection = DIRECTION.DOWN;
                                    // The loop passes the overshot alpha to the DOWN fade, so the
                                    // first object holds at _maxValue until alpha falls back below
                                    // it.
                                    StartCoroutine(TransMissive(alpha));
                                }
                                yield break;
                            }
                        }
                    }
                    // Not finished yet: wait one frame, then continue with the new alpha.
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(TransMissive(alpha));
                }
                break;
            case DIRECTION.DOWN:
                {
                    if (isAll)
                    {
                        // The isAll fade down writes the same unclamped alpha to every object and
                        // finishes once that alpha reaches _minValue; an empty list finishes the
                        // same way.
                        alpha -= _value;
                        for (int i = 0; i < objects.Count; i++)
                        {
                            Image img = objects[i].GetComponent<Image>();
                            img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
                        }
                        if (alpha <= _minValue)
                        {
                            ExeNextAnimation();
                            if (loop)
                            {
                                yield return new WaitForSeconds(2);
                                _objDirection = DIRECTION.UP;
                                StartCoroutine(TransMissive(alpha));
                            }
                            yield break;
                        }
                    }
                    else
                    {
                        alpha -= _value;
                        for (int i = 0; i < objects.Count; i++)
                        {
                            Image img = objects[i].GetComponent<Image>();
                            // When fading down, each later object stays 0.6 more opaque, so the
                            // first object vanishes first and the last one ends the fade.
                            img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.Clamp(alpha + (i * 0.6f), _minValue, _maxValue));
                            if (isMove)
                            {
                                // Here isMove places objects at y 60 when opaque and y 120 when
                                // transparent, regardless of _value_2.
                                objects[i].GetComponent<Transform>().localPosition = new Vector2(objects[i].GetComponent<Transform>().localPosition.x, Mathf.Lerp(60, 120, 1 - img.color.a));
                            }
                            /** Alpha最小値に達した場合次のアニメーション **/
                            if (alpha + i * 0.6f <= _minValue && i == objects.Count - 1)
                            {
                                // Completion waits for the last object; with three objects and
                                // _minValue 0, the running alpha must fall to -1.2.
                                ExeNextAnimation();

                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    _objDirection = DIRECTION.UP;
                                    // The loop hands the undershot alpha to the UP fade, which
                                    // rises from there.
                                    StartCoroutine(TransMissive(alpha));
                                }
                                yield break;
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(TransMissive(alpha));
                }
                break;
        }
    }

    /// <summary>
    /// Moves objects along x or y each frame, carrying the accumulated offset in addValue. A break
    /// inside the switch ends the current coroutine without scheduling another frame; it follows
    /// the places where a restart has already been started.
    /// </summary>
    IEnumerator MoveBound(float addValue)
    {
        switch (_objPosition)
        {
            case POSITION.X:
                {
                    if (isAll)
                    {
                        if(isBound)
                        {
                            // PingPong keeps addValue between 0 and _value_2. Each object is
                            // shifted by that amount on top of its current x, so the shifts add up
                            // over frames.
                            addValue = Mathf.PingPong(addValue + _value,_value_2);
                            for (int i = 0; i < objects.Count; i++)
                            {
                                Transform trs = objects[i].GetComponent<Transform>();
                                trs.localPosition = new Vector2(trs.localPosition.x + addValue, trs.localPosition.y);
                            }
                            // When addValue is at or below _maxValue, the effect waits 2 s and
                            // restarts from 0.
                            if (addValue <= _maxValue)
                            {
                                yield return new WaitForSeconds(2);
                                StartCoroutine(MoveBound(0));
                                break;
                            }
                        }
                        else
                        {
                            // Non-bound mode moves every object by _value per frame and keeps the
                            // running total in addValue.
                            addValue = addValue + _value;
                            for (int i = 0; i < objects.Count; i++)
                            {
                                Transform trs = objects[i].GetComponent<Transform>();
                                trs.localPosition = new Vector2(trs.localPosition.x + _value, trs.localPosition.y);
                            }

                            // Once the total covers _maxValue, every object is placed at x =
                            // _value_2.
                            if (Mathf.Abs(addValue) >= Mathf.Abs(_maxValue))
                            {
                                for (int i = 0; i < objects.Count; i++)
                                {
                                    Transform trs = objects[i].GetComponent<Transform>();
                                    trs.localPosition = new Vector2(_value_2, trs.localPosition.y);
                                }
                                // With loop, the 2 s pause and the start of a new run come before
                                // the next components are played; the break then ends this run.
                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    StartCoroutine(MoveBound(0));
                                }
                                ExeNextAnimation();
                                break;
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(MoveBound(addValue));
                }
                break;

            case POSITION.Y:
                {
                    if (isAll)
                    {
                        // isAll on Y raises every object by 1 unit per frame with no end.
                        for (int i = 0; i < objects.Count; i++)
                        {
                            objects[i].GetComponent<Transform>().localPosition = new Vector2(objects[i].GetComponent<Transform>().localPosition.x, objects[i].GetComponent<Transform>().localPosition.y+1);
                        }
                    }
                    else
                    {
                        // Staggered Y bounce: addValue grows by 5 per frame and object i starts 20
                        // units (4 frames) later. Its y is PingPong(value, 60), which rises from 0
                        // to 60 and returns to 0 as value goes from 0 to 120.
                        addValue = addValue + 5;
                        for (int i = 0; i < objects.Count; i++)
                        {
                            float value = addValue - i * 20 <= 0 ? 0 : addValue - i * 20;
                            // An object past 120 stays where its last step left it, which is y 0
                            // at value 120, since values move in steps of 5. With three objects
                            // the last one passes 120 when addValue is 165; after 2 s everything
                            // restarts.
                            if (value > 120)
                            {
                                if (i == objects.Count - 1)
                                {
                                    yield return new WaitForSeconds(2);
                                    StartCoroutine(MoveBound(0));
                                    yield break;
                                }
                            }
                            else
                            {
                                objects[i].GetComponent<Transform>().localPosition = new Vector2(objects[i].GetComponent<Transform>().localPosition.x, Mathf.PingPong(value, 60));
                                if (isRotate)
                                {
                                    // Rotation follows the bounce at 3 degrees per unit, so a full
                                    // bounce of 120 gives one 360 degree turn about y. eulerAngles
                                    // sets the world rotation, not the local one.
                                    objects[i].GetComponent<Transform>().eulerAngles = new Vector2(0, value*3);
                                }
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(MoveBound(addValue));
                }
                break;
            // Z has no branch; the coroutine ends at once.
            case POSITION.Z:
                {

                }
                break;
        }


    }

    /// <summary>
    /// Rotates objects about y or z, one step per frame, with addValue as the current angle; X does
    /// nothing.
    /// </summary>
    IEnumerator Rotate(float addValue)
    {
        switch (_objPosition)
        { 
        case POSITION.X: break;

            case POSITION.Y:
                {
                    // Y rotation advances a fixed 15 degrees per frame.
                    addValue += 15;
                    if (isAll)
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
						// In isAll mode the angle reaches 360 on the 24th frame; no object is set
						// on that frame, and after 2 s the turn restarts from 0.
						if (addValue < 360)
						{
							objects [i].GetComponent<Transform> ().eulerAngles = new Vector2 (0, Mathf.Clamp (addValue, 0, 360));
						} else
						{
							yield return new WaitForSeconds (2);
							StartCoroutine (Rotate (0));
							yield break;
						}
                        }
                    }
                    else
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
						// Each later object trails by 20 degrees. With three objects the run ends
						// when the last one reaches 360, at addValue 400, which happens on the
						// 27th frame (15 × 27 = 405).
						if (addValue - (i * 20) < 360)
						{
							objects [i].GetComponent<Transform> ().eulerAngles = new Vector2 (0, Mathf.Clamp (addValue - i * 20, 0, 360));
						}
						else
						{
							if (i == objects.Count - 1)
							{
								yield return new WaitForSeconds (2);
								StartCoroutine (Rotate (0));
								yield break;
							}
						}
                        }
                    }
                
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(Rotate(addValue));
                }
                break;


            case POSITION.Z:
                {
                    // Z rotation steps by _value between _minValue and _maxValue. A restart passes
                    // _minValue, so the first angle shown after it is _minValue + _value.
                    addValue += _value;
                    if (isAll)
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
                            if(addValue<= _maxValue)
                            {
                                objects[i].GetComponent<Transform>().eulerAngles = new Vector3(0, 0, addValue);
                            }else
                            {
                                // Approximately treats a _loopWaitTime near zero as no pause.
                                if (!Mathf.Approximately(0f, _loopWaitTime))
                                {
                                    yield return new WaitForSeconds(_loopWaitTime);
                                }
                                StartCoroutine(Rotate(_minValue));
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
                            // Staggered Z rotation: each object trails by 20 degrees and is
                            // clamped to the range. Once the last object reaches _maxValue, the
                            // run restarts from _minValue after 2 s.
                            if (addValue - i * 20 < _maxValue)
                            {
                                objects[i].GetComponent<Transform>().eulerAngles = new Vector3(0, 0, Mathf.Clamp(addValue - i * 20, _minValue, _maxValue));
                            }
                            else
                            {
                                if (i == objects.Count - 1)
                                {
                                    yield return new WaitForSeconds(2);
                                    StartCoroutine(Rotate(_minValue));
                                    yield break;
                                }
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(Rotate(addValue));
                }
                break;
        }
    
    }

    /// <summary>
    /// Grows localScale by _value per frame, starting from the addScale passed in; each branch ends
    /// when the value passes _maxValue. Vector2 values written to localScale set its z component to
    /// 0.
    /// </summary>
    IEnumerator Scale(float addScale)
    {
        addScale += _value;
        switch (_objScale)
        {
            case SCALE.X:
                {
                    if (isAll)
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
                            if (addScale <= _maxValue)
                            {
                                // The axis that is not animated keeps its scale.
                                objects[i].GetComponent<Transform>().localScale = new Vector2(addScale, objects[i].GetComponent<Transform>().localScale.y);
                            }
                            else
                            {
                                // Once past _maxValue the next components play. With loop, the
                                // effect restarts after 2 s from _minValue, so the first scale
                                // shown is _minValue + _value.
                                ExeNextAnimation();
                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    StartCoroutine(Scale(_minValue));
                                }
                                yield break;
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(Scale(addScale));
                }
                break;
            case SCALE.Y:
                {
                    if (isAll)
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
                            if (addScale <= _maxValue)
                            {
                                objects[i].GetComponent<Transform>().localScale = new Vector2(objects[i].GetComponent<Transform>().localScale.x, addScale);
                            }
                            else
                            {
                                ExeNextAnimation();
                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    StartCoroutine(Scale(_minValue));
                                }
                                yield break;
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(Scale(addScale));
                }
                break;
            case SCALE.BOTH:
                {
                    if (isAll)
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
                            if (addScale <= _maxValue)
                            {
                                objects[i].GetComponent<Transform>().localScale = new Vector2(addScale, addScale);
                            }
                            else
                            {
                                ExeNextAnimation();
                                if (loop)
                                {
                                    yield return new WaitForSeconds(2);
                                    StartCoroutine(Scale(_minValue));
                                }
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < objects.Count; i++)
                        {
                            // isBound gives a staggered pulse: object i starts 0.3 later, and its
                            // scale goes from 1 up to _maxValue and back to 1 as value goes from 0
                            // to 2 × (_maxValue - 1). With _maxValue 1.5, that span is 1.0.
                            if (isBound)
                            {
                                float value = addScale - (i * 0.3f) <= 0 ? 0 : addScale - (i * 0.3f);
                                // Once the last object completes its pulse, the run restarts from
                                // 0 after 2 s; objects that finished earlier keep their last
                                // scale.
                                if (value >= (_maxValue - 1) * 2)
                                {
                                    if (i == objects.Count - 1)
                                    {
                                        yield return new WaitForSeconds(2);
                                        StartCoroutine(Scale(0));
                                        yield break;
                                    }
                                }
                                else
                                {
                                    objects[i].GetComponent<Transform>().localScale = new Vector2(1.0f + Mathf.PingPong(value, (_maxValue - 1)), 1.0f + Mathf.PingPong(value, (_maxValue - 1)));
                                }
                            }
                            else
                            {
                                // Non-bound staggered growth: each later object lags 0.3 and is
                                // clamped between _minValue and _maxValue; the run completes when
                                // the last object reaches _maxValue.
                                float modifyValue = addScale - (i * 0.3f);
                                objects[i].GetComponent<Transform>().localScale = new Vector2(Mathf.Clamp(modifyValue, _minValue, _maxValue), Mathf.Clamp(modifyValue, _minValue, _maxValue));
                                /** 最大値が達した場合次のアニメーション **/
                                if (modifyValue >= _maxValue && i == objects.Count - 1)
                                {
                                    ExeNextAnimation();
                                    if (loop)
                                    {
                                        yield return new WaitForSeconds(2);
                                        // After a 2 s pause, the loop continues from the current
                                        // addScale instead of resetting it.
                                        StartCoroutine(Scale(addScale));
                                    }
                                    yield break;
                                }
                            }
                        }
                    }
                    yield return new WaitForEndOfFrame();
                    StartCoroutine(Scale(addScale));
                }
                break;
        }
    }

    /// <summary>
    /// Shows textures[idx] on obj, then computes the next index by bouncing texStep between 0 and
    /// the last index, so three sprites show in the order 0, 1, 2, 1, 0, 1. Without loop, only the
    /// first sprite is set.
    /// </summary>
    IEnumerator ImageChange(int idx)
    {
        obj.GetComponent<Image>().sprite = textures[idx];
        texStep++;
        // Convert.ToInt32 rounds the float to the nearest index; with one sprite the bounce length
        // is 0 and idx stays 0.
        idx = System.Convert.ToInt32(Mathf.PingPong(texStep, textures.Count-1));
        yield return new WaitForSeconds(_flashingTime);
        if (loop)
        {
            StartCoroutine(ImageChange(idx));
        }
    }

    /// <summary>
    /// Plays every component in scripts, then leaves the field holding an empty list, so later
    /// calls from loops play nothing. The foreach keeps enumerating the list it started with, so
    /// reassigning the field inside the loop does not cut it short.
    /// </summary>
    void ExeNextAnimation()
    {
        foreach (SimpleAnimation script in scripts)
        {
            script.Play();
			scripts = new List<SimpleAnimation> ();
        }
    }
}
