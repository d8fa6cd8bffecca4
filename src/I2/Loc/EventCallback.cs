/*
 * Stores a target component and a method name set in the inspector. Execute runs only in play mode
 * when both are set; it sends that message, with Sender as the argument, to every component on the
 * target's GameObject and ignores a missing receiver.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
	[Serializable]
	public class EventCallback
	{
		public MonoBehaviour 	Target;
		public string 			MethodName = string.Empty;
	
		public void Execute( UnityEngine.Object Sender=null )
		{
			if (HasCallback() && Application.isPlaying)
				Target.gameObject.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
		}
	
		public bool HasCallback ()
		{
			return Target!=null && !string.IsNullOrEmpty(MethodName);
		}
		
	}
}
