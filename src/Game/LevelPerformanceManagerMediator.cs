using UnityEngine;

//naming your namespace is important if you want to see it in the ui
namespace Game
{
	//Mediators extend mediator standard
	public class LevelPerformanceManagerMediator : strange.extensions.mediation.impl.Mediator
	{
		//*** VIEW INJECTION ***
		//The view that this Mediator is handling
		[Inject]
		public LevelPerformanceManager view{ get; set;}

        [Inject]
        // Signal for request to db to load to map
        public LoadLevelPerformanceSignal loadLevelPerformance { get; set;}


		override public void OnRegister ()
		{
            // Once the view is registered, it is handed to the load signal so stored performances
            // can be filled into its map.
            loadLevelPerformance.Dispatch(view);
		}

	}
}
