/*
 * Holds a target object, a method name and a dictionary, and OnButton uses SendMessage to call
 * that method on the target's components with the dictionary as its argument. Paramerter bundles
 * the same three values so they can be handed to Set as one object.
 */
using UnityEngine;
using System.Collections;

namespace Common
{
	public class CallBackButtonController : MonoBehaviour
	{
		public class Paramerter
		{
			public GameObject	target;
			public string		functionName;
			public IDictionary	data;
			
			public Paramerter() : this( null , null , null ){}
			public Paramerter( GameObject setTarget , string setFunctionName , IDictionary setData)
			{
				target			= setTarget;
				functionName	= setFunctionName;
				data			= setData;
			}
		}
		
		public IDictionary	callBackData;
		public GameObject	target;
		public string		functionName;
		
		public void Set( GameObject setTarget , string setFunction , IDictionary setData )
		{
			// If any value is missing, the whole call is ignored and the earlier settings are
			// kept.
			if( null == setTarget || null == setData || string.IsNullOrEmpty(setFunction) )
			{
				return;
			}
			
			target			= setTarget;
			callBackData	= setData;
			functionName	= setFunction;
		}
		
		public void Set( Paramerter setParam )
		{
			Set( setParam.target , setParam.functionName , setParam.data );
		}
		
		public void OnButton()
		{
			if( null != target && null != callBackData && false == string.IsNullOrEmpty(functionName) )
			{
				try
				{
					// Any exception from the call is caught, and only its message is logged.
					target.SendMessage( functionName , callBackData );
				}
				catch (System.Exception e)
				{
					Debug.Log( e.Message );
				}
			}
		}
	};
}
