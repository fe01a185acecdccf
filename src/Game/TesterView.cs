/*
 * Empty Strange IoC view injected into TesterMediator; it adds no behavior.
 */
using strange.extensions.mediation.impl;

namespace Game
{
	public class TesterView : View
	{
	}
}
