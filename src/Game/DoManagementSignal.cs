/*
 * A Strange signal that carries no arguments and is told apart from other signals only by its
 * type.
 */
using strange.extensions.signal.impl;

namespace Game
{
	public class DoManagementSignal : Signal
	{
		public DoManagementSignal()
		{
		}
	}
}
