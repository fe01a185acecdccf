using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace Game
{
	public class HelloWorldView : View
	{
		//Allows the mediator to listen for a button being clicked.
		public Signal buttonClicked = new Signal ();
		
		//Normal Unity load
		private Rect buttonRect = new Rect(0, 0, 200, 50);

		//Look up Strange documentation to understand Views being Monobehaviours
		public HelloWorldView()
		{
		}

		public void OnGUI()
		{
			// GUI.Button is true only when a click completes, so Dispatch runs once per click.
			if(GUI.Button (buttonRect, "Manage"))
			{
				buttonClicked.Dispatch();
			}
		}
	}
}
