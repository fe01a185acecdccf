/*
 * Fetches the MaxLevel property through GetIntPlayerPropertySignal into the shared result wrapper,
 * then broadcasts it.
 */
using strange.extensions.command.impl;

namespace Game
{
	public class GetMaxLevelCommand : Command
	{
		[Inject]
		public GetIntPlayerPropertySignal getIntPropertySignal { set; get; }
		
		[Inject]
		public ResultWrapper<int> result { set; get; }
		
		[Inject]
		public BroadcastMaxLevelSignal broadcast { set; get; }

		public override void Execute ()
		{
			this.getIntPropertySignal.Dispatch("MaxLevel", this.result);
			// This reads the result right after Dispatch, so it relies on the fetch completing
			// during that call.
			this.broadcast.Dispatch(this.result.Value);
		}
	}
}
